/*
 * Response listing GetInvoicesExternalResult items, so each entry has the status fields plus
 * InvoiceXml. Results is created empty.
 */
using JalnoRo.External.Models;
using System.Collections.Generic;

namespace JalnoRo.External
{
    public class GetInvoicesExternalWebApiResponse : ExternalWebApiResponse
    {
        public List<GetInvoicesExternalResult> Results { get; set; }

        public GetInvoicesExternalWebApiResponse()
        {
            this.Results = new List<GetInvoicesExternalResult>();
        }
    }
}
