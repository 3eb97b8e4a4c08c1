/*
 * Request holding InvoiceId, a start date and TipoEmittente. Unlike the entities request, it has
 * no end date.
 */
using System;

namespace JalnoRo.External
{
    public class GetInvoicesExternalWebApiRequest
    {
        public string InvoiceId { get; set; }
        public DateTime InvoiceFromDate { get; set; }
        public string TipoEmittente { get; set; }
    }
}
