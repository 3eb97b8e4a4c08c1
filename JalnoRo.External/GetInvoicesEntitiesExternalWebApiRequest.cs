/*
 * Request for an invoice-entity query: a date range and a TipoEmittente string, with no
 * validation.
 */
using System;

namespace JalnoRo.External
{
    public class GetInvoicesEntitiesExternalWebApiRequest
    {
        public DateTime InvoiceFromDate { get; set; }
        public DateTime InvoiceToDate { get; set; }
        public string TipoEmittente { get; set; }
    }
}
