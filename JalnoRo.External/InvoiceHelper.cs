/*
 * Wraps four calls to the external invoice API: fetching invoices with their XML, fetching invoice
 * records, transmitting an invoice and querying its status. Each method builds its own HttpClient
 * on ApiBaseUrlExternal and sends the caller's token in a "token" header. It posts a JSON body
 * written by JsonSerializer.Serialize, blocks for the reply, reads it with
 * DeserializeJsonDatetimeSafe and then calls SetSuccessCheck on it. Exceptions raised inside each
 * try are not rethrown; they become an entry in the response's Errors list, so callers check
 * IsValid or Errors rather than catching.
 */
using JalnoRo.External.Models;
using System;
using System.Text;
using System.Net.Http;
using System.Configuration;
using System.Net.Http.Headers;

namespace JalnoRo.External
{
    public static class InvoiceHelper
    {
        /// <summary>
        /// Returns the matching invoices with each InvoiceXml already decompressed. The server must
        /// send InvoiceXml in CompressString's format. A null or malformed value throws inside the
        /// loop and the exception is caught. Results before it then hold plain XML, while that one
        /// and later ones stay compressed, and a GIG error is added.
        /// </summary>
        public static GetInvoicesExternalWebApiResponse GetInvoices(string token, GetInvoicesExternalWebApiRequest request)
        {
            using HttpClient client = new HttpClient();
            string apiBaseUrlExternal = ApiBaseUrlExternal();
            client.BaseAddress = new Uri(apiBaseUrlExternal);

            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("token", token);

            GetInvoicesExternalWebApiResponse webApiResponse = new GetInvoicesExternalWebApiResponse();

            try
            {
                // Serializing can throw too: an unset date east of UTC falls below DateTime.MinValue.
                string requestString = JsonSerializer.Serialize(request);
                StringContent requestContent = new StringContent(requestString, UTF8Encoding.UTF8, "application/json");
                // Blocking on .Result wraps HTTP failures in an AggregateException, so the message
                // recorded in the catch is that wrapper's. The body is deserialized whatever the
                // status code; a body that does not fit the type surfaces only as an exception.
                var response = client.PostAsync("GetInvoices", requestContent).Result;
                string responseString = response.Content.ReadAsStringAsync().Result;
                webApiResponse = JsonSerializer.DeserializeJsonDatetimeSafe<GetInvoicesExternalWebApiResponse>(responseString);
                webApiResponse.Results.ForEach(el => 
                {
                    el.InvoiceXml = StringCompressorHelper.DecompressString(el.InvoiceXml);
                });
                webApiResponse.SetSuccessCheck();
            }
            catch (Exception ex)
            {
                // An empty body deserializes to null, so a fresh response takes the entry.
                webApiResponse = webApiResponse ?? new GetInvoicesExternalWebApiResponse();
                // If deserialization already succeeded, the server's own errors stay and this
                // entry follows them. The message goes to LongText, and ErrorComplete, which
                // prints only ShortText, shows this entry as a blank line.
                webApiResponse.Errors.Add(new ExternalErrorWebApi() { Code = "GIG", LongText = ex.Message });
            }

            return webApiResponse;
        }

        /// <summary>
        /// Same flow as GetInvoices, posting to GetInvoicesEntities. No decompression step runs
        /// because the results are structured InvoiceModelResult records, not XML.
        /// </summary>
        public static Models.GetInvoicesEntitiesExternalWebApiResponse GetInvoicesEntities(string token, GetInvoicesEntitiesExternalWebApiRequest request)
        {
            using HttpClient client = new HttpClient();
            string apiBaseUrlExternal = ApiBaseUrlExternal();
            client.BaseAddress = new Uri(apiBaseUrlExternal);

            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("token", token);

            Models.GetInvoicesEntitiesExternalWebApiResponse webApiResponse = new Models.GetInvoicesEntitiesExternalWebApiResponse();

            try
            {
                string requestString = JsonSerializer.Serialize(request);
                StringContent requestContent = new StringContent(requestString, UTF8Encoding.UTF8, "application/json");
                var response = client.PostAsync("GetInvoicesEntities", requestContent).Result;
                string responseString = response.Content.ReadAsStringAsync().Result;
                webApiResponse = JsonSerializer.DeserializeJsonDatetimeSafe<Models.GetInvoicesEntitiesExternalWebApiResponse>(responseString);
                webApiResponse.SetSuccessCheck();
            }
            catch (Exception ex)
            {
                webApiResponse = webApiResponse ?? new Models.GetInvoicesEntitiesExternalWebApiResponse();
                // Unlike the other three methods, this one puts the exception message in
                // ShortText, so it is the one message ErrorComplete will print.
                webApiResponse.Errors.Add(new ExternalErrorWebApi() { Code = "GIG", ShortText = ex.Message });
            }

            return webApiResponse;
        }

        /// <summary>
        /// Compresses invoiceXml into CompressString's format and posts it as InvoiceBase64GZipped.
        /// Compression and serialization run before the try, so a null invoiceXml or a serializer
        /// failure throws to the caller instead of becoming a GEN error.
        /// </summary>
        public static SendInvoiceExternalWebApiResponse TransmitInvoice(string token, string invoiceXml)
        {
            using HttpClient client = new HttpClient();
            string apiBaseUrlExternal = ApiBaseUrlExternal();
            client.BaseAddress = new Uri(apiBaseUrlExternal);

            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("token", token);

            string invoiceContentCompressed = StringCompressorHelper.CompressString(invoiceXml);

            SendInvoiceRequest request = new SendInvoiceRequest()
            {
                InvoiceBase64GZipped = invoiceContentCompressed
            };
            string requestString = JsonSerializer.Serialize(request);
            StringContent requestContent = new StringContent(requestString, UTF8Encoding.UTF8, "application/json");

            SendInvoiceExternalWebApiResponse webApiResponse = new SendInvoiceExternalWebApiResponse();

            try
            {
                var response = client.PostAsync("TransmitInvoice", requestContent).Result;
                string responseString = response.Content.ReadAsStringAsync().Result;
                webApiResponse = JsonSerializer.DeserializeJsonDatetimeSafe<SendInvoiceExternalWebApiResponse>(responseString);
                webApiResponse.SetSuccessCheck();
            }
            catch (Exception ex)
            {
                webApiResponse = webApiResponse ?? new SendInvoiceExternalWebApiResponse();
                webApiResponse.Errors.Add(new ExternalErrorWebApi() { Code = "GEN", LongText = ex.Message });
            }

            return webApiResponse;
        }

        /// <summary>
        /// Reads the base URL from the JalnoRoApiBaseUrl app setting and falls back to the built-in
        /// address when it is missing or empty.
        /// </summary>
        public static string ApiBaseUrl()
        {
            string apiBaseUrlSettings = ConfigurationManager.AppSettings.Get("JalnoRoApiBaseUrl");
            if (string.IsNullOrEmpty(apiBaseUrlSettings))
            {
                apiBaseUrlSettings = "https://api.einvoice.example/Api/";
            }

            return apiBaseUrlSettings;
        }
        /// <summary>
        /// Concatenates without adding a separator, so the configured base must end in '/'. A base
        /// of .../Api/ gives .../Api/External/, against which a relative name such as
        /// TransmitInvoice resolves to .../Api/External/TransmitInvoice. The trailing '/' added
        /// here matters too, since without it Uri resolution would replace the External segment.
        /// </summary>
        public static string ApiBaseUrlExternal()
        {
            return $"{ApiBaseUrl()}External/";
        }

        /// <summary>
        /// invoiceFromDate is passed through as an unparsed string, so it keeps the caller's
        /// format. As in TransmitInvoice, the request is built outside the try.
        /// </summary>
        public static GetInvoiceStatusExternalWebApiResponse GetInvoiceStatus(string token, string invoiceId, string invoiceFromDate)
        {
            using HttpClient client = new HttpClient();
            string apiBaseUrlExternal = ApiBaseUrlExternal();
            client.BaseAddress = new Uri(apiBaseUrlExternal);

            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("token", token);

            GetInvoiceStatusRequest request = new GetInvoiceStatusRequest()
            {
                InvoiceId = invoiceId,
                InvoiceFromDate = invoiceFromDate
            };
            string requestString = JsonSerializer.Serialize(request);
            StringContent requestContent = new StringContent(requestString, UTF8Encoding.UTF8, "application/json");

            GetInvoiceStatusExternalWebApiResponse webApiResponse = new GetInvoiceStatusExternalWebApiResponse();

            try
            {
                var response = client.PostAsync("GetInvoiceStatus", requestContent).Result;
                string responseString = response.Content.ReadAsStringAsync().Result;
                webApiResponse = JsonSerializer.DeserializeJsonDatetimeSafe<GetInvoiceStatusExternalWebApiResponse>(responseString);
                webApiResponse.SetSuccessCheck();
            }
            catch (Exception ex)
            {
                webApiResponse = webApiResponse ?? new GetInvoiceStatusExternalWebApiResponse();
                webApiResponse.Errors.Add(new ExternalErrorWebApi() { Code = "GEN", LongText = ex.Message });
            }

            return webApiResponse;
        }
    }
}
