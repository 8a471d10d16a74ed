/*
 * Rewrites Accept-Language on every outgoing request before passing it down the handler chain.
 */
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ZalraLin.Core.Handlers
{
    // Asks the API for French when the device speaks it, English otherwise.
    public class LanguageHandler : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Clearing first replaces any value the caller set. For example, a device in fr-CA
            // sends "fr" and one in de-DE sends "en".
            request.Headers.AcceptLanguage.Clear();
            request.Headers.AcceptLanguage.ParseAdd(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "fr" ? "fr" : "en");
            return base.SendAsync(request, cancellationToken);
        }
    }
}
