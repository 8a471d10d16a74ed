/*
 * Registers, in the Autofac builder, each pair that TypeLoader yields for IService, mapping the
 * pair's Value type to its Key type.
 */
using System.Linq;

using Autofac;
using ZalraLin.Core.Services;

namespace ZalraLin.Droid
{
	public static class AndroidModule
	{
		private static bool _isInitialized;

		public static void Bootstrap(ContainerBuilder containerBuilder)
		{
			TypeLoader.GetConcreteImplementations<IService>()
					 .ToList()
					 .ForEach(external => containerBuilder.RegisterType(external.Value).As(external.Key));
		}
	}
}
