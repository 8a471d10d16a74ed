// Stands in for Xamarin.Forms (not served here): the markup-extension contract that XAML values go through.
using System;

namespace Xamarin.Forms.Xaml
{
    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }
}
