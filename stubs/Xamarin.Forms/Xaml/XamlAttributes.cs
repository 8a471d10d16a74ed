// Stands in for Xamarin.Forms (not served here): the XAML compilation attributes that code-behind files carry.
using System;

namespace Xamarin.Forms.Xaml
{
    [Flags]
    public enum XamlCompilationOptions
    {
        Skip = 1 << 0,
        Compile = 1 << 1
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) => XamlCompilationOptions = xamlCompilationOptions;

        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        /// <summary>
        /// With no argument, FilePath stays null in this stub, unlike Xamarin.Forms, which marks
        /// the parameter [CallerFilePath] so that the compiler passes the path of the source file.
        /// </summary>
        public XamlFilePathAttribute(string filePath = null) => FilePath = filePath;

        public string FilePath { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class XamlResourceIdAttribute : Attribute
    {
        public XamlResourceIdAttribute(string resourceId, string path, Type type)
        {
            ResourceId = resourceId;
            Path = path;
            Type = type;
        }

        public string ResourceId { get; set; }
        public string Path { get; set; }
        public Type Type { get; set; }
    }
}
