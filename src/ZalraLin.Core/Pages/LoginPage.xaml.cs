/*
 * Sets up the login page: after loading the XAML it focuses the email field and fills a web view
 * with a generated terms-of-service paragraph. The paragraph's links use the current culture's
 * language code and localized text from Master. A Navigating handler catches taps on web links
 * inside that view, stops the in-view navigation and opens the address outside the app instead.
 */
using System;
using System.Globalization;
using ZalraLin.Core.ViewModels;
using ZalraLin.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : BaseContentPage<LoginViewModel>
    {
        public LoginPage()
        {
            // Must run first, because it creates the EmailEntry and webView elements used below.
            InitializeComponent();

            EmailEntry.FocusEntry();

            webView.Source = new HtmlWebViewSource
            {
                Html = CreateTermsOfServiceHtml()
            };
            webView.Navigating += (sender, e) =>
            {
                var url = e.Url;

                if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    // Cancelling keeps the web view on the terms text instead of loading the
                    // linked page inside the login screen.
                    e.Cancel = true;
                    Device.OpenUri(new Uri(url));
                }
            };
        }

        public string CreateTermsOfServiceHtml()
        {
            // For a French culture this gives "fr", which becomes the language segment of the
            // first two link paths.
            var culture = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

            return "<!DOCTYPE html>" +
                "<html>" +
                    "<head>" +
                        "<style>" +
                            "body {" +
                                "font-family:'Helvetica Neue', sans-serif;" +
                                "font-weight: normal;" +
                                "font-size: 15px;" +
                                "background-color:white; " +
                                "color: #B0AFAF;" +
                            "}" +
                            "p {" +
                                "text-align: center;" +
                            "}" +
                            "a {" +
                                "color: #7AC142;" +
                                "text-decoration:none;" +
                            "}" +
                        "</style>" +
                    "</head>" +
                    "<body>" +
                        $"<p> {Master.terms_of_service_part1} " +
                            $"<a href='https://www.campsite-network.example/{culture}/reglements-gocamping/'>{Master.terms_of_service_part2}</a> " +
                            $"{Master.terms_of_service_part3} " +
                            $"<a href='https://www.campsite-network.example/{culture}/conditions-utilisations-gocamping/'>{Master.terms_of_service_part4}</a> " +
                            $"{Master.terms_of_service_part5} " +
                            $"<a href='{Master.terms_of_service_url}'>{Master.terms_of_service_part6}</a>. " +
                        "</p>" +
                    "</body>" +
                "</html>";
        }
    }
}
