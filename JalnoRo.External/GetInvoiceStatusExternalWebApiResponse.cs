/*
 * Response listing GetInvoiceStatusExternalResult items. The constructor creates Results empty, so
 * callers can add to it without a null check.
 */
using System.Collections.Generic;
using JalnoRo.External.Models;

namespace JalnoRo.External
{
    public class GetInvoiceStatusExternalWebApiResponse : ExternalWebApiResponse
    {
        public List<GetInvoiceStatusExternalResult> Results { get; set; }

        public GetInvoiceStatusExternalWebApiResponse()
        {
            this.Results = new List<GetInvoiceStatusExternalResult>();
        }
    }
}
