/*
 * Turns each data-service call into a JSON POST to the configured endpoint plus the operation
 * name, and reports the reply through a Completed event. The public Async methods hand Invoke an
 * operation name, an anonymous request object and a callback that raises their event. Invoke
 * captures the caller's synchronization context first, awaits the HTTP round trip off that
 * context, and posts the callback back onto it with either the decoded result or the caught
 * exception. Reading Result on the event args throws when Error is set, so handlers must check
 * Error first.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Xml.Linq;

namespace PelvoZa.ServiceConn.DistrBldrSvcRef
{
    public class ServiceCompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        private readonly T _result;

        public ServiceCompletedEventArgs(T result, Exception error) : base(error, false, null) { _result = result; }

        public T Result { get { RaiseExceptionIfNecessary(); return _result; } }
    }

    public class GetACSReportDefinitionCompletedEventArgs : ServiceCompletedEventArgs<ACSReportDefinitionResultDTO>
    {
        public GetACSReportDefinitionCompletedEventArgs(ACSReportDefinitionResultDTO result, Exception error) : base(result, error) { }
    }

    public class GetACSDistrictDataSummaryCompletedEventArgs : ServiceCompletedEventArgs<ACSDistrictDataSummaryResultDTO>
    {
        public GetACSDistrictDataSummaryCompletedEventArgs(ACSDistrictDataSummaryResultDTO result, Exception error) : base(result, error) { }
    }

    /// <summary>
    /// Client of the district data service at the endpoint that ServiceReferences.ClientConfig names.
    /// Each call returns at once and raises its Completed event once, on the caller's
    /// synchronization context when it has one; Error is set when the service can't be reached.
    /// </summary>
    public class DistrBldrSvcClient
    {
        /// <summary>
        /// This is read once, when the type is first used: it takes the address attribute of the
        /// first endpoint element in the config file beside the program. A missing file, element or
        /// attribute makes the type initializer throw, so every later use of the class fails too.
        /// </summary>
        public static readonly Uri EndpointAddress = new Uri(XDocument.Load(Path.Combine(AppContext.BaseDirectory, "ServiceReferences.ClientConfig"))
            .Descendants("endpoint").First().Attribute("address").Value);

        private static readonly HttpClient Http = new HttpClient();

        public event EventHandler<GetACSReportDefinitionCompletedEventArgs> GetACSReportDefinitionCompleted;
        public event EventHandler<GetACSDistrictDataSummaryCompletedEventArgs> GetACSDistrictDataSummaryCompleted;

        public void GetACSReportDefinitionAsync()
        {
            Invoke<ACSReportDefinitionResultDTO>("GetACSReportDefinition", new { },
                (result, error) => GetACSReportDefinitionCompleted?.Invoke(this, new GetACSReportDefinitionCompletedEventArgs(result, error)));
        }

        public void GetACSDistrictDataSummaryAsync(int district, byte[] condensed, string dataSet, string tableIDs)
        {
            Invoke<ACSDistrictDataSummaryResultDTO>("GetACSDistrictDataSummary", new { district, condensed, dataSet, tableIDs },
                (result, error) => GetACSDistrictDataSummaryCompleted?.Invoke(this, new GetACSDistrictDataSummaryCompletedEventArgs(result, error)));
        }

        /// <summary>
        /// Callers get no task back, so every outcome has to reach the callback. Exceptions from
        /// the request or from JSON decoding are caught and passed on as error instead of escaping
        /// the async void method.
        /// </summary>
        private async void Invoke<T>(string operation, object request, Action<T, Exception> completed)
        {
            // The context is captured before the first await. With no context set,
            // AsyncOperationManager falls back to a default one that runs the callback on a
            // thread-pool thread.
            AsyncOperation asyncOperation = AsyncOperationManager.CreateOperation(null);
            T result = default(T);
            Exception error = null;
            try
            {
                // Relative resolution appends the operation only when the endpoint path ends in a
                // slash; without it, the operation replaces the last path segment.
                HttpResponseMessage response = await Http.PostAsJsonAsync(new Uri(EndpointAddress, operation), request).ConfigureAwait(false);
                // A non-success status throws before the body is read, so result stays default and
                // error carries the status failure.
                result = await response.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                error = e;
            }
            // The callback runs exactly once on the captured context, whether the call succeeded
            // or failed; result is default(T) whenever error is set.
            asyncOperation.PostOperationCompleted(state => completed(result, error), null);
        }
    }
}
