/*
 * Response for sending an invoice. It is both an ExternalWebApiResponse and
 * ISdiForwarderResponseData, and it carries the status result's forwarder fields but none of its
 * state strings.
 */
using JalnoRo.External.Models;
using System;

namespace JalnoRo.External
{
    public class SendInvoiceExternalWebApiResponse : ExternalWebApiResponse, ISdiForwarderResponseData
    {
        public string IdFattura { get; set; }
        public string SdiForwarderName { get; set; }
        public string SdiForwarderIdFattura { get; set; }
        public string SdiForwarderIdUpload { get; set; }
        public DateTime? SdiForwarderDataTrasmissione { get; set; }
        public string SdiForwarderKey { get; set; }
        public string NomeFileSdi { get; set; }


    }
}
