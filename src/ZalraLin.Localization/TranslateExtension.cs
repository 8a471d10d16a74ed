/*
 * XAML markup extension that looks up Text as a key in the Master resources, falling back to the
 * key itself when no entry exists.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Localization
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        readonly CultureInfo _ci;
        const string ResourceId = "Master";

        public TranslateExtension()
        {
            // Culture is captured once at construction, so later culture changes don't affect this
            // instance.
            _ci = CultureInfo.CurrentUICulture;
        }

        public string Text {get;set;}
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if(Text == null)
            {
                return "";
            }

            var translation = Master.ResourceManager.GetString(Text, _ci);

            if(translation == null)
            {
                translation = Text;
            }

            return translation;
        }
    }
}
