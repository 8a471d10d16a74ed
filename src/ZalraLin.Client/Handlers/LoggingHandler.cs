/*
 * Sits in the HttpClient handler chain, passes every request on, and logs failures. For an
 * unsuccessful response it logs the URI, the status and any per-field error messages it can parse
 * from the body, then returns the response unchanged. Cancellations are logged as info and
 * rethrown. An "Ambiguous redirect" inner exception becomes an HTTP 300 response.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Amp.Http;
using Amp.Logging;

namespace ZalraLin.Client.Handlers
{
	public class LoggingHandler : DelegatingHandler
	{
		private readonly ILogger _logger;

		public LoggingHandler()
		{
			_logger = LoggerFactory.GetLogger<LoggingHandler>();
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			try
			{
				var response = await base.SendAsync(request, cancellationToken);

				if (!response.IsSuccessStatusCode)
				{
                    var errorString = $"Request not successful: {request.RequestUri} {response.StatusCode}\t{response.ToString()}";

                    try
                    {
                        // The body is parsed as a field-to-messages map on a best-effort basis,
                        // and a body of any other shape still leaves the basic error line logged.
                        var errors = await response.Deserialize<Dictionary<string, string[]>>().ConfigureAwait(false);

                        foreach (var item in errors)
                        {
                            foreach (var sub in item.Value.Safe())
                            {
                                errorString += $" | Error : {item.Key} - {sub}";
                            }
                        }
                    }
                    catch
                    {
                        // fail silently
                    }
                    _logger.Error(errorString);
                }

				return response;
			}
			catch (TaskCanceledException)
			{
				_logger.Info($"{request.RequestUri} - Task Cancelled");

				throw;
			}
			catch (Exception ex)
			{
				if (ex.InnerException?.Message.Contains("Ambiguous redirect") ?? false)
				{
					// This exception becomes a 300 Ambiguous response, so callers get a status
					// instead of an exception.
					return new HttpResponseMessage(HttpStatusCode.Ambiguous);
				}

                _logger.Error(ex, "");

                throw;
			}
		}
	}
}
