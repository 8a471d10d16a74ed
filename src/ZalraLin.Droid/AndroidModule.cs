using System.Linq;

using Amp.Logging;

using Autofac;

using ZalraLin.Core;
using ZalraLin.Core.Services;
using ZalraLin.Droid.PlatformImplementation;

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
