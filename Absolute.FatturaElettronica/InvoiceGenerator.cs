/*
 * Reads one invoice from the database views vwFatture, vwFattureRighe, vwFattureIva,
 * vwFattureScadenze and vwFattureDocumentiCollegati through a Dapper helper, maps it onto a
 * FatturaOrdinaria object from the FatturaElettronica library, and returns it as an indented UTF-8
 * XML string. GenerateInvoiceXml wraps GenerateXmlInternal, which reads the five data sets and
 * hands them to an optional callback that may change them or add attachments. It then picks the
 * highest VAT rate to pass to GenerateXml. GenerateXml fills the header inline and builds the body
 * from the Fill helpers, then mutates the body further before validating and serializing. A
 * validation failure or a caught exception comes back as a response carrying errors instead of
 * Xml.
 */
using Absolute.FatturaElettronica.Dapper;
using Absolute.FatturaElettronica.Data;
using Absolute.FatturaElettronica.Models;
using FatturaElettronica.Common;
using FatturaElettronica.Defaults;
using FatturaElettronica.Ordinaria;
using FatturaElettronica.Ordinaria.FatturaElettronicaBody;
using FatturaElettronica.Ordinaria.FatturaElettronicaBody.DatiBeniServizi;
using FatturaElettronica.Ordinaria.FatturaElettronicaBody.DatiGenerali;
using FatturaElettronica.Ordinaria.FatturaElettronicaBody.DatiPagamento;
using FatturaElettronica.Validators;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Absolute.FatturaElettronica
{
    /// <summary>
    /// TTypeDatabase must be an IDbConnection with a parameterless constructor; this class only
    /// passes it on as the type argument of the Dapper helper that runs every query.
    /// </summary>
    public class InvoiceGenerator<TTypeDatabase> where TTypeDatabase : IDbConnection, new()
    {
        #region Attributes & Properites

        /// <summary>
        /// Set once in the constructor and shared by all five Read methods, each of which issues
        /// its own query.
        /// </summary>
        private readonly IDirectDapperHelper DapperHelper;

        #endregion

        #region Constructor(s)

        public InvoiceGenerator()
        {
            DapperHelper = new DirectDapperHelper<TTypeDatabase>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Catches any exception raised while reading, mapping or writing, and returns it as one
        /// error with code EGEN and the exception message. For example, an unknown invoiceId leaves
        /// the header null, GenerateXml then throws on its first access, and the caller gets an
        /// EGEN response. Validator errors are not exceptions, so they pass through as returned by
        /// the internal method.
        /// </summary>
        public InvoiceGeneratorResponse GenerateInvoiceXml(string invoiceId, string progressivoInvio, bool ignoreValidation = false, Action<FatturaView, IList<FatturaRigaView>, IList<FatturaIvaView>, IList<FatturaScadenzaView>, IList<FatturaDocumentoCollegatoView>, IList<FatturaAllegato>> afterDataRead = null)
        {
            try
            {
                return GenerateInvoiceXmlInternal(invoiceId, progressivoInvio, ignoreValidation, afterDataRead);
            }
            catch (Exception ex)
            {
                return new InvoiceGeneratorResponse
                {
                    Errors = new List<InvoiceGeneratorError>
                    {
                        new InvoiceGeneratorError { ErrorCode = "EGEN", ErrorMessage = ex.Message }
                    }
                };
            }
        }

        /// <summary>
        /// Calling this method directly lets exceptions propagate to the caller. The five reads run
        /// one after another with the same invoiceId; the header is null when no row matches, and
        /// the other sets are empty lists.
        /// </summary>
        public InvoiceGeneratorResponse GenerateInvoiceXmlInternal(string invoiceId, string progressivoInvio, bool ignoreValidation = false, Action<FatturaView, IList<FatturaRigaView>, IList<FatturaIvaView>, IList<FatturaScadenzaView>, IList<FatturaDocumentoCollegatoView>, IList<FatturaAllegato>> afterDataRead = null)
        {
            var headInvoice = ReadHeadInvoice(invoiceId);
            var rowsInvoice = ReadRowsInvoice(invoiceId);
            var vatInvoice = ReadVatInvoice(invoiceId);
            var paymentsInvoice = ReadPaymentsInvoice(invoiceId);
            var linkedDocs = ReadLinkedDocuments(invoiceId);
            // No query loads attachments, so this list stays empty unless the callback adds items
            // to it.
            var attachments = new List<FatturaAllegato>();

            // The callback receives the same list objects that are later passed to GenerateXml, so
            // rows, VAT lines, payments, linked documents or attachments it changes in place end
            // up in the XML. It can also alter the properties of the header object.
            if (afterDataRead != null)
            {
                afterDataRead(headInvoice, rowsInvoice, vatInvoice, paymentsInvoice, linkedDocs, attachments);
            }

            // Picks the VAT summary entry with the highest rate, for use in the social-security
            // fund blocks. For example, with rates 4, 10 and 22 it chooses the 22 entry; on a tie
            // the first matching entry in query order wins.
            FatturaIvaView vatForCassa = vatInvoice.Any() ?
                vatInvoice.FirstOrDefault(el => el.Aliquota == vatInvoice.Max(x => x.Aliquota)) :
                null;

            // The chosen entry supplies both the rate and its nature code; GenerateXml only uses
            // the nature code when the rate is 0.
            if (vatForCassa != null)
            {
                return GenerateXml(headInvoice, rowsInvoice, vatInvoice, paymentsInvoice, linkedDocs, attachments, vatForCassa.Aliquota, vatForCassa.NaturaId, ignoreValidation, progressivoInvio);
            }
            else
            {
                // With no VAT rows, the fund blocks get rate 0 and a null nature code.
                return GenerateXml(headInvoice, rowsInvoice, vatInvoice, paymentsInvoice, linkedDocs, attachments, 0, null, ignoreValidation, progressivoInvio);
            }
        }

        /// <summary>
        /// FirstOrDefault yields null when no header row exists; nothing here checks for that, and
        /// GenerateXml fails on its first access to the header.
        /// </summary>
        private FatturaView ReadHeadInvoice(string invoiceId)
        {
            return DapperHelper.Query<FatturaView>(
                "SELECT * FROM vwFatture WHERE FatturaId = @FatturaId",
                new { FatturaId = invoiceId }).FirstOrDefault();
        }

        /// <summary>
        /// Rows are returned in query order; FillDettaglioLinee does its own sorting.
        /// </summary>
        private IList<FatturaRigaView> ReadRowsInvoice(string invoiceId)
        {
            return DapperHelper.Query<FatturaRigaView>(
                "SELECT * FROM vwFattureRighe WHERE FatturaId = @FatturaId",
                new { FatturaId = invoiceId }).ToList();
        }

        /// <summary>
        /// Each row becomes one DatiRiepilogo entry, and the rows also feed the choice of the fund
        /// VAT rate.
        /// </summary>
        private IList<FatturaIvaView> ReadVatInvoice(string invoiceId)
        {
            return DapperHelper.Query<FatturaIvaView>(
                "SELECT * FROM vwFattureIva WHERE FatturaId = @FatturaId",
                new { FatturaId = invoiceId }).ToList();
        }

        /// <summary>
        /// The number of rows decides the payment condition code in FillDatiPagamento.
        /// </summary>
        private IList<FatturaScadenzaView> ReadPaymentsInvoice(string invoiceId)
        {
            return DapperHelper.Query<FatturaScadenzaView>(
                "SELECT * FROM vwFattureScadenze WHERE FatturaId = @FatturaId",
                new { FatturaId = invoiceId }).ToList();
        }

        /// <summary>
        /// Rows of every linked-document type come back together; FillDocumentiCollegati splits
        /// them by TipoDocumentoCollegatoId.
        /// </summary>
        private IList<FatturaDocumentoCollegatoView> ReadLinkedDocuments(string invoiceId)
        {
            return DapperHelper.Query<FatturaDocumentoCollegatoView>(
                "SELECT * FROM vwFattureDocumentiCollegati WHERE FatturaId = @FatturaId",
                new { FatturaId = invoiceId }).ToList();
        }

        /// <summary>
        /// Builds the whole document from already loaded data and does no database access.
        /// aliquotaIvaPrevidenziale and naturaPrevidenziale are used only by
        /// FillDatiCassaPrevidenziale. When ignoreValidation is true, the XML is written even if
        /// the library validator would reject it.
        /// </summary>
        private InvoiceGeneratorResponse GenerateXml(
            FatturaView headInvoice,
            IList<FatturaRigaView> rowsInvoice,
            IList<FatturaIvaView> vatInvoice,
            IList<FatturaScadenzaView> paymentsInvoice,
            IList<FatturaDocumentoCollegatoView> linkedDocs,
            IList<FatturaAllegato> attachments,
            decimal aliquotaIvaPrevidenziale,
            string naturaPrevidenziale,
            bool ignoreValidation,
            string progressivoInvio)
        {

            // 1. Define Xml settings.
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                Indent = true,
                Encoding = new UTF8Encoding(false)
            };

            // 2. leggo dati trasmittente
            string trasmittentePaese = ConfigurationManager.AppSettings["TrasmittentePaese"];
            // A missing or empty setting falls back to "IT" for the transmitter country.
            if (string.IsNullOrEmpty(trasmittentePaese))
                trasmittentePaese = "IT";
            string trasmittenteCodice = ConfigurationManager.AppSettings["TrasmittenteCodice"];
            // A missing or empty setting falls back to a fixed transmitter code.
            if (string.IsNullOrEmpty(trasmittenteCodice))
                trasmittenteCodice = "01234567897";


            // 3. Create document.
            FatturaOrdinaria fattura = FatturaOrdinaria.CreateInstance(
                GetFormatoTrasmissione(headInvoice.FatturaFormatoTrasmissioneId));

            // 5. Write header.
            fattura.FatturaElettronicaHeader.DatiTrasmissione.ProgressivoInvio = progressivoInvio;
            // The transmitter identity comes from configuration rather than from the invoice, so
            // every invoice produced by one configuration carries the same IdTrasmittente.
            fattura.FatturaElettronicaHeader.DatiTrasmissione.IdTrasmittente.IdPaese = trasmittentePaese;
            fattura.FatturaElettronicaHeader.DatiTrasmissione.IdTrasmittente.IdCodice = trasmittenteCodice;
            // Only a known code may replace the format that CreateInstance chose for the instance.
            if (headInvoice.FatturaFormatoTrasmissioneId == FormatoTrasmissione.PubblicaAmministrazione || headInvoice.FatturaFormatoTrasmissioneId == FormatoTrasmissione.Privati)
                fattura.FatturaElettronicaHeader.DatiTrasmissione.FormatoTrasmissione = headInvoice.FatturaFormatoTrasmissioneId;
            // Both recipient fields are copied as stored, including null or empty values; nothing
            // here chooses between them.
            fattura.FatturaElettronicaHeader.DatiTrasmissione.CodiceDestinatario = headInvoice.FatturaCodiceDestinatario;
            fattura.FatturaElettronicaHeader.DatiTrasmissione.PECDestinatario = headInvoice.FatturaPecDestinatario;
            fattura.FatturaElettronicaHeader.CedentePrestatore.DatiAnagrafici.IdFiscaleIVA.IdPaese = headInvoice.FornitoreNazionePartitaIvaId;
            fattura.FatturaElettronicaHeader.CedentePrestatore.DatiAnagrafici.IdFiscaleIVA.IdCodice = headInvoice.FornitorePartitaIva;
            fattura.FatturaElettronicaHeader.CedentePrestatore.DatiAnagrafici.CodiceFiscale = headInvoice.FornitoreCodiceFiscale;
            fattura.FatturaElettronicaHeader.CedentePrestatore.DatiAnagrafici.Anagrafica.Denominazione = headInvoice.FornitoreAnagrafica;
            fattura.FatturaElettronicaHeader.CedentePrestatore.DatiAnagrafici.RegimeFiscale = headInvoice.FornitoreRegimeFiscaleId;
            fattura.FatturaElettronicaHeader.CedentePrestatore.Sede.Indirizzo = headInvoice.FornitoreIndirizzo;
            fattura.FatturaElettronicaHeader.CedentePrestatore.Sede.CAP = headInvoice.FornitoreCap;
            fattura.FatturaElettronicaHeader.CedentePrestatore.Sede.Comune = headInvoice.FornitoreLocalita;
            // The ?? guard turns a null province into an empty string, so ToUpper cannot throw;
            // the same pattern is used for the REA office and the customer province.
            fattura.FatturaElettronicaHeader.CedentePrestatore.Sede.Provincia = (headInvoice.FornitoreProvincia ?? "").ToUpper();
            fattura.FatturaElettronicaHeader.CedentePrestatore.Sede.Nazione = headInvoice.FornitoreNazioneId;
            // Assigned only when non-empty, so otherwise the value set up by the library instance
            // is left untouched.
            if (!string.IsNullOrEmpty(headInvoice.Altri126RiferimentoAmministrazione))
                fattura.FatturaElettronicaHeader.CedentePrestatore.RiferimentoAmministrazione = headInvoice.Altri126RiferimentoAmministrazione;
            // The REA block is filled only when a REA number exists. Its office code reuses the
            // supplier province in upper case, not a separate column.
            if (!string.IsNullOrEmpty(headInvoice.FornitoreNumeroRea))
            {
                fattura.FatturaElettronicaHeader.CedentePrestatore.IscrizioneREA.Ufficio = (headInvoice.FornitoreProvincia ?? "").ToUpper();
                fattura.FatturaElettronicaHeader.CedentePrestatore.IscrizioneREA.NumeroREA = headInvoice.FornitoreNumeroRea;
                fattura.FatturaElettronicaHeader.CedentePrestatore.IscrizioneREA.CapitaleSociale = headInvoice.FornitoreCapitaleSociale;
                fattura.FatturaElettronicaHeader.CedentePrestatore.IscrizioneREA.StatoLiquidazione = headInvoice.FornitoreStatoLiquidazioneId;
            }
            // The customer VAT country and code are set independently, each only when present. A
            // customer without a VAT number is therefore identified by CodiceFiscale alone.
            if (!string.IsNullOrEmpty(headInvoice.ClienteNazionePartitaIvaId))
                fattura.FatturaElettronicaHeader.CessionarioCommittente.DatiAnagrafici.IdFiscaleIVA.IdPaese = headInvoice.ClienteNazionePartitaIvaId;
            if (!string.IsNullOrEmpty(headInvoice.ClientePartitaIva))
                fattura.FatturaElettronicaHeader.CessionarioCommittente.DatiAnagrafici.IdFiscaleIVA.IdCodice = headInvoice.ClientePartitaIva;
            fattura.FatturaElettronicaHeader.CessionarioCommittente.DatiAnagrafici.CodiceFiscale = headInvoice.ClienteCodiceFiscale;
            fattura.FatturaElettronicaHeader.CessionarioCommittente.DatiAnagrafici.Anagrafica.Denominazione = headInvoice.ClienteAnagrafica;
            fattura.FatturaElettronicaHeader.CessionarioCommittente.Sede.Indirizzo = headInvoice.ClienteIndirizzo;
            fattura.FatturaElettronicaHeader.CessionarioCommittente.Sede.CAP = headInvoice.ClienteCap;
            fattura.FatturaElettronicaHeader.CessionarioCommittente.Sede.Comune = headInvoice.ClienteLocalita;
            fattura.FatturaElettronicaHeader.CessionarioCommittente.Sede.Provincia = (headInvoice.ClienteProvincia ?? "").ToUpper();
            fattura.FatturaElettronicaHeader.CessionarioCommittente.Sede.Nazione = headInvoice.ClienteNazioneId;
            // Unlike the customer VAT fields, the intermediary fields are assigned
            // unconditionally, so null header values are written into them as they are.
            fattura.FatturaElettronicaHeader.TerzoIntermediarioOSoggettoEmittente.DatiAnagrafici.IdFiscaleIVA.IdPaese = headInvoice.IntermediarioPaese;
            fattura.FatturaElettronicaHeader.TerzoIntermediarioOSoggettoEmittente.DatiAnagrafici.IdFiscaleIVA.IdCodice = headInvoice.IntermediarioCodice;
            fattura.FatturaElettronicaHeader.TerzoIntermediarioOSoggettoEmittente.DatiAnagrafici.CodiceFiscale = headInvoice.IntermediarioCodiceFiscale;
            fattura.FatturaElettronicaHeader.TerzoIntermediarioOSoggettoEmittente.DatiAnagrafici.Anagrafica.Denominazione = headInvoice.IntermediarioAnagrafica;
            fattura.FatturaElettronicaHeader.SoggettoEmittente = headInvoice.SoggettoEmittente;

            // 6. Write FatturaBody.
            FatturaElettronicaBody invoiceBody = new FatturaElettronicaBody()
            {
                DatiGenerali = new DatiGenerali
                {
                    DatiGeneraliDocumento = new DatiGeneraliDocumento()
                    {
                        TipoDocumento = headInvoice.FatturaTipoDocumentoId,
                        Divisa = headInvoice.FatturaDivisaId,
                        Data = headInvoice.FatturaData,
                        Numero = headInvoice.FatturaNumero,
                        DatiRitenuta = !headInvoice.FatturaRitenuta
                        ? new List<DatiRitenuta>()
                        : new List<DatiRitenuta>
                        {
                            new DatiRitenuta
                            {
                                // The withholding list is empty when FatturaRitenuta is false;
                                // otherwise it holds one entry, where a null total or percentage
                                // becomes 0 through GetValueOrDefault.
                                TipoRitenuta = headInvoice.FatturaTipoRitenutaId,
                                ImportoRitenuta = headInvoice.FatturaTotaleRitenuta.GetValueOrDefault(),
                                AliquotaRitenuta = headInvoice.FatturaRitenutaPercentuale.GetValueOrDefault(),
                                CausalePagamento = headInvoice.FatturaCausalePagamentoId
                            }
                        },
                        DatiBollo = !headInvoice.FatturaMarcaDaBollo ? new DatiBollo() : new DatiBollo
                        {
                            BolloVirtuale = headInvoice.FatturaMarcaDaBollo ? "SI" : null,
                            ImportoBollo = headInvoice.FatturaMarcaDaBolloImporto
                        },
                        DatiCassaPrevidenziale = FillDatiCassaPrevidenziale(headInvoice, aliquotaIvaPrevidenziale, naturaPrevidenziale),
                        ImportoTotaleDocumento = headInvoice.FatturaTotaleFattura,
                        Arrotondamento = headInvoice.FatturaArrotondamento,
                        Causale = SplitCausaleList(headInvoice.Causale)
                    },
                    DatiTrasporto = new DatiTrasporto
                    {
                        CausaleTrasporto = headInvoice.FatturaCausaleTrasporto,
                        NumeroColli = headInvoice.FatturaColli,
                        PesoLordo = headInvoice.FatturaPesoLordo,
                        UnitaMisuraPeso = headInvoice.FatturaUnitaMisuraPeso,
                        MezzoTrasporto = headInvoice.FatturaTrasporto,
                        Descrizione = headInvoice.FatturaAspetto
                    },
                },
                DatiBeniServizi = FillDatiBeniServizi(headInvoice, rowsInvoice, vatInvoice, aliquotaIvaPrevidenziale, naturaPrevidenziale),
                DatiPagamento = FillDatiPagamento(headInvoice, paymentsInvoice),
            };
            // Must run after DatiBeniServizi has been built, because it appends to the first
            // detail line. It must also run before the body is added and validated, so the extra
            // entry is both checked and written.
            ControllaEnasarco(headInvoice, invoiceBody);
            // Assigns the linked-document lists on DatiGenerali, which the initializer above
            // leaves unset.
            FillDocumentiCollegati(linkedDocs, invoiceBody);
            // Attachments, if any, come only from the afterDataRead callback.
            FillAllegati(attachments, invoiceBody);
            // Exactly one body is added, so each generated file holds a single invoice.
            fattura.FatturaElettronicaBody.Add(invoiceBody);

            // Validate XML
            if (!ignoreValidation)
            {
                // The validator checks the whole FatturaOrdinaria object, including the header
                // fields taken from configuration.
                var validator = new FatturaOrdinariaValidator();
                var res = validator.Validate(fattura);
                // On failure, every validator error is copied field by field into the response and
                // no XML is produced.
                if (!res.IsValid)
                {
                    return new InvoiceGeneratorResponse
                    {
                        Errors = res.Errors.Select(el => new InvoiceGeneratorError
                        {
                            ErrorCode = el.ErrorCode,
                            ErrorMessage = el.ErrorMessage,
                            PropertyName = el.PropertyName,
                            AttemptedValue = el.AttemptedValue,
                            CustomState = el.CustomState,
                            FormattedMessagePlaceholderValues = el.FormattedMessagePlaceholderValues
                        }).ToList()
                    };
                }
            }

            // 8. Write xml.
            using (MemoryStream memStream = new MemoryStream())
            {
                // The settings declared above make the writer indent its output and encode it as
                // UTF-8 without a byte order mark.
                using (XmlWriter writer = XmlWriter.Create(memStream, settings))
                {
                    fattura.WriteXml(writer);
                    writer.Flush();
                    // The writer must be flushed and closed before the stream is read, or buffered
                    // output could be missing. XmlWriterSettings.CloseOutput defaults to false, so
                    // closing the writer leaves memStream open for reading.
                    writer.Close();
                }
                // BOM detection is enabled, but no BOM is written, so the reader decodes the bytes
                // as the UTF-8 it was given.
                var sr = new StreamReader(memStream, Encoding.UTF8, true);
                // Writing leaves the stream position at the end; without this seek, ReadToEnd
                // would return an empty string.
                memStream.Seek(0, SeekOrigin.Begin);
                var xml = sr.ReadToEnd();

                // Only Xml is set on success.
                return new InvoiceGeneratorResponse { Xml = xml };
            }
        }

        /// <summary>
        /// When the invoice is flagged for Enasarco and has at least one detail line, attaches a
        /// CASSA-PREV entry carrying the Enasarco amount to the first line only; a null amount
        /// becomes 0. No change is made to the line totals.
        /// </summary>
        private void ControllaEnasarco(FatturaView headInvoice, FatturaElettronicaBody invoiceBody)
        {
            // DettaglioLinee is never null here because FillDettaglioLinee always returns a list,
            // so Any is safe to call. With no lines, the Enasarco amount is not written anywhere.
            if (headInvoice.FatturaEnasarco && invoiceBody.DatiBeniServizi.DettaglioLinee.Any())
            {
                var importoEnasarco = headInvoice.FatturaEnasarcoImporto.GetValueOrDefault();
                var primaRiga = invoiceBody.DatiBeniServizi.DettaglioLinee.First();
                var altriDatiGestionali = new AltriDatiGestionali
                {
                    TipoDato = "CASSA-PREV",
                    RiferimentoTesto = "TC07 - ENASARCO",
                    RiferimentoNumero = importoEnasarco
                };
                // FillDettaglioLinee already gives each line a list, so the Add branch is the
                // usual one; the null branch covers lines whose list was cleared.
                if (primaRiga.AltriDatiGestionali == null)
                    primaRiga.AltriDatiGestionali = new List<AltriDatiGestionali>
                    {
                        altriDatiGestionali
                    };
                else
                    primaRiga.AltriDatiGestionali.Add(altriDatiGestionali);
            }
        }

        /// <summary>
        /// Cuts the reason text into consecutive pieces of at most 200 characters, each written as
        /// its own Causale element. For example, 450 characters become pieces of 200, 200 and 50;
        /// null or empty input gives an empty list.
        /// </summary>
        private static List<string> SplitCausaleList(string causale)
        {
            if (string.IsNullOrEmpty(causale))
                return new List<string>();
            var res = new List<string>();
            for (int i = 0; i < causale.Length; i += 200)
            {
                // Math.Min keeps the last Substring inside the string; with 450 characters and i =
                // 400 it takes 50.
                res.Add(causale.Substring(i, Math.Min(200, causale.Length - i)));
            }
            return res;
        }

        /// <summary>
        /// Each DatiGenerali list is built by filtering on one linked-document type id, so a row
        /// whose type id matches none of these seven constants is left out. Each assignment
        /// replaces any list already there.
        /// </summary>
        private void FillDocumentiCollegati(IList<FatturaDocumentoCollegatoView> docs, FatturaElettronicaBody invoiceBody)
        {
            invoiceBody.DatiGenerali.DatiOrdineAcquisto = docs.Where(el => el.TipoDocumentoCollegatoId == TipiDocumentoCollegatoData.OrdineAcquisto)
                .Select(FillDatiDocumento<DatiOrdineAcquisto>).ToList();
            invoiceBody.DatiGenerali.DatiContratto = docs.Where(el => el.TipoDocumentoCollegatoId == TipiDocumentoCollegatoData.Contratto)
                .Select(FillDatiDocumento<DatiContratto>).ToList();
            invoiceBody.DatiGenerali.DatiConvenzione = docs.Where(el => el.TipoDocumentoCollegatoId == TipiDocumentoCollegatoData.Convenzione)
                .Select(FillDatiDocumento<DatiConvenzione>).ToList();
            invoiceBody.DatiGenerali.DatiRicezione = docs.Where(el => el.TipoDocumentoCollegatoId == TipiDocumentoCollegatoData.Ricezione)
                .Select(FillDatiDocumento<DatiRicezione>).ToList();
            invoiceBody.DatiGenerali.DatiFattureCollegate = docs.Where(el => el.TipoDocumentoCollegatoId == TipiDocumentoCollegatoData.FatturaCollegata)
                .Select(FillDatiDocumento<DatiFattureCollegate>).ToList();
            // DDT entries use their own mapping: the document id becomes NumeroDDT, and a null
            // date becomes DateTime.MinValue through GetValueOrDefault.
            invoiceBody.DatiGenerali.DatiDDT = docs.Where(el => el.TipoDocumentoCollegatoId == TipiDocumentoCollegatoData.DDT)
                .Select(el => new DatiDDT
                {
                    RiferimentoNumeroLinea = FillRifNumeroLineaDocumento(el.RiferimentoNumeroLinea),
                    NumeroDDT = el.IdDocumento,
                    DataDDT = el.Data.GetValueOrDefault()
                }).ToList();
            // A SAL entry carries only one phase number: the first value parsed from
            // RiferimentoNumeroLinea, or 0 when none parses, since FirstOrDefault on an empty int
            // list yields 0.
            invoiceBody.DatiGenerali.DatiSAL = docs.Where(el => el.TipoDocumentoCollegatoId == TipiDocumentoCollegatoData.SAL)
                .Select(el => new DatiSAL
                {
                    RiferimentoFase = FillRifNumeroLineaDocumento(el.RiferimentoNumeroLinea).FirstOrDefault()
                }).ToList();
        }

        /// <summary>
        /// Shared mapping for every linked-document type derived from DatiDocumento; the new()
        /// constraint lets the generic create the concrete type. The date is passed on as it is,
        /// unlike the DDT mapping.
        /// </summary>
        private TType FillDatiDocumento<TType>(FatturaDocumentoCollegatoView el) where TType : DatiDocumento, new()
        {
            return new TType()
            {
                RiferimentoNumeroLinea = FillRifNumeroLineaDocumento(el.RiferimentoNumeroLinea),
                IdDocumento = el.IdDocumento,
                Data = el.Data,
                NumItem = el.NumItem,
                CodiceCommessaConvenzione = el.CodiceCommessaConvenzione,
                CodiceCIG = el.CodiceCIG,
                CodiceCUP = el.CodiceCUP
            };
        }

        /// <summary>
        /// Parses a dash-separated list of line numbers and drops every piece that is not an
        /// integer. For example, "3-5-x-7" gives [3, 5, 7], and "1--2" gives [1, 2] because the
        /// empty piece fails to parse. Null input gives an empty list.
        /// </summary>
        private List<int> FillRifNumeroLineaDocumento(string riferimentoNumeroLinea)
        {
            if (riferimentoNumeroLinea == null)
                return new List<int>();
            return riferimentoNumeroLinea.Split('-')
                .Select(x =>
                {
                    int n = 0;
                    // -1 serves as the marker for a failed parse and is filtered out next; a
                    // genuine -1 cannot reach here, since '-' is the separator.
                    if (!int.TryParse(x, out n))
                        return -1;
                    return n;
                })
                .Where(x => x != -1)
                .ToList();
        }

        /// <summary>
        /// Copies each attachment into the body. The format is normalized by stripping leading dots
        /// and upper-casing, so ".pdf" becomes "PDF", and the compression algorithm is upper-cased
        /// too; null values stay null.
        /// </summary>
        private void FillAllegati(IList<FatturaAllegato> attachments, FatturaElettronicaBody invoiceBody)
        {
            foreach (var attachment in attachments)
            {
                invoiceBody.Allegati.Add(new Allegati
                {
                    NomeAttachment = attachment.NomeAttachment,
                    DescrizioneAttachment = attachment.DescrizioneAttachment,
                    FormatoAttachment = attachment.FormatoAttachment?.TrimStart('.')?.ToUpper(),
                    AlgoritmoCompressione = attachment.AlgoritmoCompressione?.ToUpper(),
                    Attachment = attachment.Attachment
                });
            }
        }

        /// <summary>
        /// Maps the stored format code to the library Instance used to create the document. A null
        /// or unknown code falls into the default branch and selects Privati.
        /// </summary>
        private Instance GetFormatoTrasmissione(string formatoTrasmissioneId)
        {
            Instance formatoTrasmissione;
            switch (formatoTrasmissioneId)
            {
                case FormatoTrasmissione.PubblicaAmministrazione:
                    formatoTrasmissione = Instance.PubblicaAmministrazione;
                    break;

                case FormatoTrasmissione.Privati:
                    formatoTrasmissione = Instance.Privati;
                    break;

                default:
                    formatoTrasmissione = Instance.Privati;
                    break;
            }

            return formatoTrasmissione;
        }

        #region FatturaBody Addings

        /// <summary>
        /// Builds up to two fund entries: a TC22 entry when FatturaRivalsa is set, then one with
        /// the header fund type when FatturaCassa is set. Both use the highest VAT rate chosen by
        /// the caller. Each writes the nature code only when that rate is 0, and only the TC22
        /// entry marks Ritenuta when the invoice has a withholding. Missing percentages and amounts
        /// become 0.
        /// </summary>
        private List<DatiCassaPrevidenziale> FillDatiCassaPrevidenziale(FatturaView headInvoice, decimal aliquotaIvaPrevidenziale, string naturaPrevidenziale)
        {
            var res = new List<DatiCassaPrevidenziale>();
            if (headInvoice.FatturaRivalsa)
            {
                res.Add(new DatiCassaPrevidenziale()
                {
                    TipoCassa = "TC22",
                    AlCassa = headInvoice.FatturaRivalsaInpsPercentuale.GetValueOrDefault(0),
                    ImportoContributoCassa = headInvoice.FatturaRivalsaImporto.GetValueOrDefault(0),
                    ImponibileCassa = headInvoice.FatturaRivalsaImponibile.GetValueOrDefault(0),
                    AliquotaIVA = aliquotaIvaPrevidenziale,
                    Natura = aliquotaIvaPrevidenziale == 0 ? naturaPrevidenziale : null,
                    Ritenuta = headInvoice.FatturaRitenuta ? "SI" : null
                });
            }
            if (headInvoice.FatturaCassa)
            {
                res.Add(new DatiCassaPrevidenziale()
                {
                    TipoCassa = headInvoice.FatturaTipoCassaId,
                    AlCassa = headInvoice.FatturaCassaProfessionistiPercentuale.GetValueOrDefault(0),
                    ImportoContributoCassa = headInvoice.FatturaCassaImporto.GetValueOrDefault(0),
                    ImponibileCassa = headInvoice.FatturaCassaImponibile.GetValueOrDefault(0),
                    AliquotaIVA = aliquotaIvaPrevidenziale,
                    Natura = aliquotaIvaPrevidenziale == 0 ? naturaPrevidenziale : null
                });
            }

            return res;
        }

        /// <summary>
        /// Combines the detail lines, built from the invoice rows, with the summary lines, built
        /// from the VAT rows. The two sets are computed independently, and nothing here checks that
        /// they agree.
        /// </summary>
        private DatiBeniServizi FillDatiBeniServizi(FatturaView headInvoice, IList<FatturaRigaView> rowsInvoice, IList<FatturaIvaView> vatInvoice, decimal ivaPrevidenziale, string naturaPrevidenziale)
        {
            return new DatiBeniServizi()
            {
                DettaglioLinee = FillDettaglioLinee(headInvoice, rowsInvoice),
                DatiRiepilogo = FillDatiRiepilogo(headInvoice, vatInvoice)
            };
        }

        /// <summary>
        /// Numbers lines with the stored NumeroRiga only when every row has one; if any row lacks
        /// it, all lines are numbered 1, 2, 3 in sorted order. For example, rows numbered 10 and 20
        /// keep 10 and 20, but adding one unnumbered row gives 1, 2, 3.
        /// </summary>
        private List<DettaglioLinee> FillDettaglioLinee(FatturaView headInvoice, IList<FatturaRigaView> rowsInvoice)
        {
            int numeroLinea = 1;
            var dettaglio = new List<DettaglioLinee>();
            var hasOrderedNumeroRiga = rowsInvoice.All(el => el.NumeroRiga.HasValue);
            // Sorts by NumeroRiga and then RigaId; the default comparer puts null NumeroRiga
            // values first.
            foreach (var row in rowsInvoice.OrderBy(el => el.NumeroRiga).ThenBy(el => el.RigaId))
            {
                // A line is subject to withholding when the invoice has one and the row is not
                // marked exempt; a null exemption counts as not exempt.
                var ritenuta = headInvoice.FatturaRitenuta && row.EsenteRitenuta.GetValueOrDefault() == false;
                var altriDatiGestionali = new List<AltriDatiGestionali>();
                // The INTENTO entry is added only when both its text and its date are present;
                // otherwise the line gets an empty list.
                if (!string.IsNullOrEmpty(row.IntentoRiferimentoTesto) && row.IntentoRiferimentoData != null)
                    altriDatiGestionali.Add(new AltriDatiGestionali
                    {
                        TipoDato = "INTENTO",
                        RiferimentoTesto = row.IntentoRiferimentoTesto,
                        RiferimentoData = row.IntentoRiferimentoData
                    });

                // TipoCessionePrestazione is SC for a negative unit price, otherwise AC for an
                // accessory expense, otherwise null. A null unit price fails the negative test and
                // is then written as 0. Natura is set only when the row rate equals zero.
                dettaglio.Add(new DettaglioLinee
                {
                    NumeroLinea = row.NumeroRiga.HasValue && hasOrderedNumeroRiga ? row.NumeroRiga.Value : numeroLinea++,
                    TipoCessionePrestazione = row.PrezzoUnitario < 0 ? "SC" : (row.SpesaAccessoria ? "AC" : null),
                    CodiceArticolo = string.IsNullOrEmpty(row.Codice) ? new List<CodiceArticolo>() : new List<CodiceArticolo>
                    {
                        new CodiceArticolo
                        {
                            // Only the row code is emitted, always with the type INTERNO; an empty
                            // code yields no CodiceArticolo entry.
                            CodiceTipo = "INTERNO",
                            CodiceValore = row.Codice
                        }
                    },
                    Descrizione = row.Descrizione,
                    Quantita = row.Quantita,
                    UnitaMisura = row.Um,
                    PrezzoUnitario = row.PrezzoUnitario.GetValueOrDefault(0m),
                    ScontoMaggiorazione = FillScontoMaggiorazione(row),
                    PrezzoTotale = row.PrezzoImponibile.GetValueOrDefault(0m),
                    AliquotaIVA = row.AliquotaIva.GetValueOrDefault(0),
                    Ritenuta = ritenuta ? "SI" : null,
                    Natura = row.AliquotaIva == 0m ? row.NaturaId : null,
                    AltriDatiGestionali = altriDatiGestionali
                });
                
            }

            return dettaglio;
        }

        /// <summary>
        /// Collects up to four discounts in a fixed order: the two row discounts, then the two
        /// header discounts. Zero or null values add nothing.
        /// </summary>
        private List<ScontoMaggiorazione> FillScontoMaggiorazione(FatturaRigaView rowInvoice)
        {
            var lista = new List<ScontoMaggiorazione>();

            AddSconto(lista, rowInvoice.Sconto);
            AddSconto(lista, rowInvoice.Sconto2);
            AddSconto(lista, rowInvoice.TestaSconto);
            AddSconto(lista, rowInvoice.TestaSconto2);

            return lista;
        }

        /// <summary>
        /// Turns a signed percentage into a discount or a surcharge. For example, 10 becomes SC 10
        /// and -5 becomes MG 5; 0 and null add nothing. It returns the list it was given, and the
        /// caller ignores the return value.
        /// </summary>
        private static List<ScontoMaggiorazione> AddSconto(List<ScontoMaggiorazione> lista, decimal? scontoRiga)
        {
            var sconto = scontoRiga.GetValueOrDefault(0);
            if (sconto > 0)
                lista.Add(new ScontoMaggiorazione()
                {
                    Tipo = "SC",
                    Percentuale = sconto
                });
            else if (sconto < 0)
                lista.Add(new ScontoMaggiorazione()
                {
                    Tipo = "MG",
                    Percentuale = -sconto
                });
            return lista;
        }

        /// <summary>
        /// Produces one summary entry per VAT row, in query order. For a zero rate, it also writes
        /// the nature code and uses the VAT description as the legal reference; otherwise both are
        /// null.
        /// </summary>
        private List<DatiRiepilogo> FillDatiRiepilogo(FatturaView headInvoice, IList<FatturaIvaView> vatInvoice)
        {
            return vatInvoice.Select(el => new DatiRiepilogo
            {
                AliquotaIVA = el.Aliquota,
                Natura = el.Aliquota == 0 ? el.NaturaId : null,
                SpeseAccessorie = el.SpeseAccessorie,
                ImponibileImporto = el.ImponibileImporto,
                Imposta = el.Imposta,
                Arrotondamento = el.Arrotondamento,
                EsigibilitaIVA = el.TipoEsigibilitaIvaId,
                RiferimentoNormativo = el.Aliquota == 0 ? el.DescrizioneIva : null
            })
            .ToList();
        }

        /// <summary>
        /// With no schedule rows it returns an empty list; otherwise it returns a single
        /// DatiPagamento. That block uses TP02 for one instalment and TP01 for two or more. Each
        /// instalment repeats the header payment method and bank details, and a null amount becomes
        /// 0.
        /// </summary>
        private List<DatiPagamento> FillDatiPagamento(FatturaView headInvoice, IList<FatturaScadenzaView> paymentsInvoice)
        {
            if (!paymentsInvoice.Any()) return new List<DatiPagamento>();
            return new List<DatiPagamento> {
                new DatiPagamento {
                    CondizioniPagamento = paymentsInvoice.Count <= 1
                        ? "TP02"
                        : "TP01",
                    DettaglioPagamento = paymentsInvoice.Select(el => new DettaglioPagamento {
                        ModalitaPagamento = headInvoice.FatturaModalitaPagamentoId,
                        DataScadenzaPagamento = el.DataScadenza,
                        ImportoPagamento = el.ImportoScadenza.GetValueOrDefault(0),
                        IstitutoFinanziario = headInvoice.FatturaBanca,
                        IBAN = headInvoice.FatturaIban,
                        ABI = headInvoice.FatturaAbi,
                        CAB = headInvoice.FatturaCab,
                        BIC = headInvoice.FatturaBic
                    }).ToList()
                }
            };
        }

        #endregion

        #endregion
    }
}
