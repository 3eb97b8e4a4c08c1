/*
 * Defines the JSON shapes exchanged with the external API. Every response type derives from
 * ExternalWebApiResponse, which carries a Success object and an Errors list; IsValid and
 * ErrorComplete read those two. Requests are written by the DataContract serializer, and responses
 * are filled by JavaScriptSerializer, which sets properties by name. Constructors pre-create every
 * list, so code can add to or iterate them even when a response omits the array or the object was
 * built in a catch block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JalnoRo.External.Models
{
    public class ExternalWebApiResponse
    {
        public ExternalSuccessWebApi Success { get; set; }
        public List<ExternalErrorWebApi> Errors { get; set; }

        /// <summary>
        /// True exactly when the server sent a Success object. The number of Errors plays no part,
        /// so a valid response can still carry error entries.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return (Success != null);
            }
        }
        /// <summary>
        /// Empty whenever Success is set; otherwise it is each error's ShortText on its own line,
        /// so an entry with only LongText adds a blank line. Example: two errors with ShortText A
        /// and B give "A", newline, "B", newline.
        /// </summary>
        public string ErrorComplete
        {
            get
            {
                if (this.Success != null)
                {
                    return string.Empty;
                }

                StringBuilder sb = new StringBuilder();
                this.Errors.ToList().ForEach(el => {
                    sb.AppendLine(el.ShortText);
                });

                return sb.ToString();
            }
        }

        /// <summary>
        /// Errors starts empty so the catch blocks in InvoiceHelper can Add to it without a null
        /// check.
        /// </summary>
        public ExternalWebApiResponse()
        {
            this.Errors = new List<ExternalErrorWebApi>();
        }
    }

    /// <summary>
    /// Result of TransmitInvoice. Its forwarder fields come through ISdiForwarderResponseData, so
    /// CopySdiForwarderDataFrom can move them to or from a status result.
    /// </summary>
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

    public class GetInvoiceStatusExternalWebApiResponse : ExternalWebApiResponse
    {
        public List<GetInvoiceStatusExternalResult> Results { get; set; }

        public GetInvoiceStatusExternalWebApiResponse() : base()
        {
            this.Results = new List<GetInvoiceStatusExternalResult>();
        }
    }
    public class GetInvoicesExternalWebApiRequest
    {
        public string InvoiceId { get; set; }
        /// <summary>
        /// Non-nullable, unlike GetInvoicesRequest.InvoiceFromDate, so the field is always written
        /// and an unset value goes out as DateTime.MinValue.
        /// </summary>
        public DateTime InvoiceFromDate { get; set; }
        public string TipoEmittente { get; set; }
    }
    public class GetInvoicesEntitiesExternalWebApiRequest
    {
        /// <summary>
        /// Both bounds are non-nullable and always serialized, so leaving either one unset sends
        /// DateTime.MinValue, as with GetInvoicesExternalWebApiRequest.
        /// </summary>
        public DateTime InvoiceFromDate { get; set; }
        public DateTime InvoiceToDate { get; set; }
        public string TipoEmittente { get; set; }
    }
    public class GetInvoicesExternalWebApiResponse : ExternalWebApiResponse
    {
        public List<GetInvoicesExternalResult> Results { get; set; }

        public GetInvoicesExternalWebApiResponse() : base()
        {
            this.Results = new List<GetInvoicesExternalResult>();
        }
    }
    
    /// <summary>
    /// Status of one invoice as returned by GetInvoiceStatus. It is also the base of
    /// GetInvoicesExternalResult, so both share the forwarder fields and the copy helper.
    /// </summary>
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
        public DateTime? SdiForwarderDataTrasmissione { get; set; }
    }
    public class GetInvoicesExternalResult: GetInvoiceStatusExternalResult
    {
        /// <summary>
        /// Arrives from the server as base64 text holding a length prefix and gzip data.
        /// GetInvoices overwrites it in place with the decompressed XML, so after that call it
        /// holds plain text.
        /// </summary>
        public string InvoiceXml { get; set; }
    }
    /// <summary>
    /// Response of GetInvoicesEntities; unlike GetInvoicesExternalWebApiResponse, its results are
    /// structured records rather than XML.
    /// </summary>
    public class GetInvoicesEntitiesExternalWebApiResponse : ExternalWebApiResponse
    {
        public List<InvoiceModelResult> Results { get; set; }

        public GetInvoicesEntitiesExternalWebApiResponse() : base()
        {
            this.Results = new List<InvoiceModelResult>();
        }
    }

    /// <summary>
    /// Full invoice record returned by GetInvoicesEntities. Value-type members such as Data, Anno,
    /// the flags and the decimal totals keep their defaults (DateTime.MinValue, 0, false) when the
    /// JSON leaves them out, so a zero cannot be told apart from a missing field.
    /// </summary>
    public class InvoiceModelResult
    {
        public string FatturaId { get; set; }
        public string StatoId { get; set; }
        public string TipoDocumentoId { get; set; }
        public string TipoEmittenteId { get; set; }
        public string DivisaId { get; set; }
        public string ModalitaPagamentoId { get; set; }
        public string FormatoTrasmissioneId { get; set; }
        public string CategoriaFatturaId { get; set; }
        public string Numero { get; set; }
        public string Separatore { get; set; }
        public string Sezionale { get; set; }
        public string NumeroCompleto { get; set; }
        public DateTime Data { get; set; }
        public int Anno { get; set; }
        public string Anagrafica { get; set; }
        public string Indirizzo { get; set; }
        public string Localita { get; set; }
        public string CAP { get; set; }
        public string Provincia { get; set; }
        public string NazioneId { get; set; }
        public string NazioneCodiceISO { get; set; }
        public bool NazioneStatoUE { get; set; }
        public string NazionePartitaIvaId { get; set; }
        public string NazionePartitaIvaCodiceISO { get; set; }
        public bool NazionePartitaIvaStatoUE { get; set; }
        public string PartitaIVA { get; set; }
        public string CodiceFiscale { get; set; }
        public string Altri126RiferimentoAmministrazione { get; set; }
        public decimal Arrotondamento { get; set; }
        public bool Ritenuta { get; set; }
        public string TipoRitenutaId { get; set; }
        public decimal RitenutaPercentuale { get; set; }
        public decimal RitenutaPercentualeDellImponibile { get; set; }
        public string CausalePagamentoId { get; set; }
        public bool MarcaDaBollo { get; set; }
        public bool MarcaDaBolloFornitore { get; set; }
        public decimal MarcaDaBolloImporto { get; set; }
        public bool Rivalsa { get; set; }
        public decimal RivalsaINPSPercentuale { get; set; }
        public decimal RivalsaImporto { get; set; }
        public decimal RivalsaImponibile { get; set; }
        public bool Cassa { get; set; }
        public string TipoCassaId { get; set; }
        public decimal CassaProfessionistiPercentuale { get; set; }
        public decimal CassaImporto { get; set; }
        public decimal CassaImponibile { get; set; }
        public bool Enasarco { get; set; }
        public decimal EnasarcoPercentuale { get; set; }
        public decimal EnasarcoImporto { get; set; }
        public decimal EnasarcoImponibile { get; set; }
        public string NaturaId { get; set; }
        public string TipoEsigibilitaIvaId { get; set; }
        public decimal TotaleNetto { get; set; }
        public decimal TotaleNonImponibile { get; set; }
        public decimal TotaleImponibile { get; set; }
        public decimal TotaleSconto { get; set; }
        public decimal TotaleSpese { get; set; }
        public decimal TotaleImposta { get; set; }
        public decimal TotaleRitenuta { get; set; }
        public decimal TotaleFattura { get; set; }
        public decimal TotaleDaPagare { get; set; }
        public bool Provvisoria { get; set; }
        public string StatoSpedizioneId { get; set; }
        public bool Pagata { get; set; }
        public bool Bloccata { get; set; }
        public string Causale { get; set; }
        public DateTime? DataOraSdiData { get; set; }
        public List<InvoiceRowModelResult> Righe { get; set; }
        public List<InvoiceVatCastleModelResult> CastellettiIva { get; set; }
        public List<InvoiceDeadlineModelResult> Scadenze { get; set; }

        /// <summary>
        /// Pre-creating the three lists means a response without Righe, CastellettiIva or Scadenze
        /// yields empty lists rather than null.
        /// </summary>
        public InvoiceModelResult()
        {
            this.Righe = new List<InvoiceRowModelResult>();
            this.CastellettiIva = new List<InvoiceVatCastleModelResult>();
            this.Scadenze = new List<InvoiceDeadlineModelResult>();
        }
    }
    public class InvoiceRowModelResult
    {
        public string IvaId { get; set; }
        public string NaturaId { get; set; }
        public string Codice { get; set; }
        public string Descrizione { get; set; }
        public decimal Quantita { get; set; }
        public string UnitaDiMisura { get; set; }
        public decimal PrezzoUnitario { get; set; }
        public decimal Sconto { get; set; }
        public decimal PrezzoImponibile { get; set; }
        public decimal PrezzoTotale { get; set; }
        public decimal AliquotaIva { get; set; }
        public bool ArticoloNonImponibile { get; set; }
        public bool SpesaAccessoria { get; set; }
    }
    public class InvoiceVatCastleModelResult
    {
        public string IvaId { get; set; }
        public string IvaCodiceIva { get; set; }
        public string IvaDescrizioneIva { get; set; }
        public string NaturaId { get; set; }
        public decimal AliquotaIva { get; set; }
        public string RiferimentoNormativo { get; set; }
        public decimal SpeseAccessorie { get; set; }
        public decimal ImponibileImporto { get; set; }
        public decimal Imposta { get; set; }
        public decimal Spese { get; set; }
    }
    public class InvoiceDeadlineModelResult
    {
        public DateTime? DataScadenza { get; set; }
        public decimal ImportoScadenza { get; set; }
        public DateTime? DataSaldo { get; set; }
    }

    public class SendInvoiceRequest
    {
        /// <summary>
        /// Holds CompressString output: base64 of the uncompressed byte count in four bytes,
        /// followed by the gzip stream.
        /// </summary>
        public string InvoiceBase64GZipped { get; set; }
    }
    public class GetInvoiceStatusRequest
    {
        public string InvoiceId { get; set; }
        /// <summary>
        /// A string rather than a DateTime, so it is sent exactly as the caller formatted it, with
        /// no date conversion.
        /// </summary>
        public string InvoiceFromDate { get; set; }
    }
    /// <summary>
    /// Nullable-date counterpart of the request classes above; an unset date here serializes as
    /// null rather than as DateTime.MinValue.
    /// </summary>
    public class GetInvoicesRequest
    {
        public string InvoiceId { get; set; }
        public DateTime? InvoiceFromDate { get; set; }
        public string TipoEmittente { get; set; }
    }
    public class GetInvoicesEntitiesRequest
    {
        public DateTime? InvoiceFromDate { get; set; }
        public DateTime? InvoiceToDate { get; set; }
        public string TipoEmittente { get; set; }
    }
}
