/*
 * Plain data holder for one invoice status result that implements ISdiForwarderResponseData. It
 * has only settable string properties and a nullable date, with no logic, and
 * GetInvoicesExternalResult derives from it.
 */
using JalnoRo.External.Models;
using System;

namespace JalnoRo.External
{
    public class GetInvoiceStatusExternalResult : ISdiForwarderResponseData
    {
        public string IdFattura { get; set; }

        public string IdStatoSpedizione { get; set; }
        public string StatoSpedizione { get; set; }

        public string StatoFattura { get; set; }

        public string SdiForwarderName { get; set; }
        public string SdiForwarderIdFattura { get; set; }
        public string SdiForwarderIdUpload { get; set; }
        public string SdiForwarderKey { get; set; }
        public string NomeFileSdi { get; set; }
        /// <summary>
        /// Nullable, so a result can carry no transmission date at all.
        /// </summary>
        public DateTime? SdiForwarderDataTrasmissione { get; set; }
    }
}
