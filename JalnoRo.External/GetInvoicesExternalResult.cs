/*
 * Extends the status result with InvoiceXml as a string and keeps every inherited field.
 */
using JalnoRo.External.Models;

namespace JalnoRo.External
{
    public class GetInvoicesExternalResult : GetInvoiceStatusExternalResult
    {
        public string InvoiceXml { get; set; }
    }
}
