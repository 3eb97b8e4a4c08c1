using System;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using FatturaElettronica;
using FatturaElettronica.Common;
using FatturaElettronica.Core;
using FatturaElettronica.Defaults;
using FatturaElettronica.Ordinaria;
using FatturaElettronica.Semplificata;

namespace Absolute.FatturaElettronica
{
    public static class FatturaElettronicaHelper
    {
        /// <summary>
        ///     Verifica che la data rientri nel range ammesso da SqlDateTime
        /// </summary>
        /// <param name="dateTime">Data da validare</param>
        /// <returns>Data passata in input o null se non rientra nel range</returns>
        public static DateTime? IsValidSqlDateTime(DateTime? dateTime)
        {
            if (!dateTime.HasValue)
                return null;

            var minDateTime = SqlDateTime.MinValue.Value;
            var maxDateTime = SqlDateTime.MaxValue.Value;

            // SqlDateTime covers 1753-01-01 to 9999-12-31 23:59:59.997. For example,
            // DateTime.MinValue (year 1) returns null.
            if (minDateTime > dateTime.Value || maxDateTime < dateTime.Value)
                return null;

            return dateTime;
        }

        /// <summary>
        ///     Elimina caratteri non funzionali al nome del file
        /// </summary>
        /// <param name="fileName">Filename da pulire</param>
        /// <returns>Filename pulito</returns>
        public static string CleanFileName(string fileName)
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            // Every invalid character becomes "_", so "a/b:c" turns into "a_b_c" when '/' and ':'
            // are invalid on the platform. A null fileName throws.
            return invalidChars.Aggregate(fileName,
                (current, c) => current.Replace(c.ToString(), "_"));
        }

        /// <summary>
        ///     Elimina il preambolo UTF-8 dall'xml
        /// </summary>
        /// <param name="invoiceXml">xml da pulire</param>
        /// <returns>xml pulito</returns>
        public static string CleanXml(string invoiceXml)
        {
            // The UTF-8 preamble decodes to the single character U+FEFF. Every occurrence is
            // removed, not only a leading one, because LoadXml rejects text that starts with it.
            var preambleString = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
            return invoiceXml.Replace(preambleString, string.Empty);
        }

        /// <summary>
        ///     ritorna il formato di trasmissione
        /// </summary>
        /// <param name="invoiceXml">xml della fattura</param>
        /// <returns>formato trasmissione</returns>
        public static string CheckFormatoTrasmissioneFromXml(string invoiceXml)
        {
            var fatturaDocument = new XmlDocument();
            fatturaDocument.LoadXml(CleanXml(invoiceXml));

            if (fatturaDocument.DocumentElement == null)
                throw new Exception("XML FatturaElettronica non valido");

            // The leading // matches DatiTrasmissione anywhere in the document, so
            // namespace-prefixed root elements are still found. The first match wins if there are
            // several.
            var oNode = fatturaDocument.DocumentElement.SelectSingleNode("//DatiTrasmissione/FormatoTrasmissione");
            if (oNode == null)
                throw new Exception("XML FatturaElettronica -> FormatoTrasmissione non trovato");

            return oNode.InnerText;
        }

        /// <summary>
        ///     Deserializza l'xml della fattura elettronica
        /// </summary>
        /// <param name="invoiceXml">xml della fattura</param>
        /// <returns><see cref="FatturaOrdinaria" />oppure <see cref="FatturaSemplificata" /></returns>
        public static FatturaBase DeserializeFatturaElettronica(string invoiceXml)
        {
            FatturaBase fattura;
            var formatoTrasmissione = CheckFormatoTrasmissioneFromXml(invoiceXml);
            // Any value other than the simplified format, including unknown ones, falls back to
            // the ordinary invoice model.
            if (formatoTrasmissione == FormatoTrasmissione.Semplificata)
                fattura = new FatturaSemplificata();
            else
                fattura = new FatturaOrdinaria();

            // Whitespace and comments are skipped so that ReadXml sees only element content.
            var xmlReaderSettings = new XmlReaderSettings
            {
                IgnoreWhitespace = true,
                IgnoreComments = true
            };
            // CleanXml runs again because CheckFormatoTrasmissioneFromXml cleans only its own
            // copy. The XML is parsed twice, once to detect the format and once to read it.
            var xr = XmlReader.Create(new StringReader(CleanXml(invoiceXml)), xmlReaderSettings);
            fattura.ReadXml(xr);

            return fattura;
        }

        /// <summary>
        ///     Controlla che i dati del Cedente corrispondano a quelli passati
        /// </summary>
        /// <param name="invoiceXml">xml della fattura</param>
        /// <param name="idNazione">Paese del Cedente</param>
        /// <param name="codicePartIva">P.Iva del Cedente</param>
        /// <param name="codiceFiscale">Cod.fiscale del Cedente</param>
        /// <returns>True se le info passate corrispondono al Cedente portatto nell'xml della fattura</returns>
        public static bool CheckFornitore(string invoiceXml, string idNazione, string codicePartIva,
            string codiceFiscale)
        {
            var fattura = DeserializeFatturaElettronica(invoiceXml);
            string xmlLocalCodice;
            string xmlLocalIdNazione;
            string xmlLocalCodiceFiscale;
            if (fattura is FatturaOrdinaria fatturaOrdinaria)
            {
                // A header without seller data throws NullReferenceException instead of returning
                // false.
                xmlLocalCodice = fatturaOrdinaria.FatturaElettronicaHeader
                    .CedentePrestatore.DatiAnagrafici.IdFiscaleIVA.IdCodice;
                xmlLocalIdNazione = fatturaOrdinaria.FatturaElettronicaHeader
                    .CedentePrestatore.DatiAnagrafici.IdFiscaleIVA.IdPaese;
                xmlLocalCodiceFiscale = fatturaOrdinaria.FatturaElettronicaHeader
                    .CedentePrestatore.DatiAnagrafici.CodiceFiscale;
            }
            else
            {
                // The cast cannot fail here, since DeserializeFatturaElettronica only returns the
                // ordinary or simplified type.
                var fatturaSemplificata = (FatturaSemplificata)fattura;
                // In the simplified format the seller's IdFiscaleIVA hangs directly off
                // CedentePrestatore. A missing node throws NullReferenceException instead of
                // returning false.
                xmlLocalCodice = fatturaSemplificata.FatturaElettronicaHeader.CedentePrestatore.IdFiscaleIVA.IdCodice;
                xmlLocalIdNazione = fatturaSemplificata.FatturaElettronicaHeader.CedentePrestatore.IdFiscaleIVA
                    .IdPaese;
                xmlLocalCodiceFiscale = fatturaSemplificata.FatturaElettronicaHeader.CedentePrestatore.CodiceFiscale;
            }

            // Matching the tax code alone is enough; otherwise country and VAT number must both
            // match. A null codiceFiscale argument matches no tax code, not even a missing one.
            return (codiceFiscale != null && xmlLocalCodiceFiscale == codiceFiscale) ||
                   (xmlLocalIdNazione == idNazione && xmlLocalCodice == codicePartIva);
        }

        /// <summary>
        ///     Controlla che i dati del Cessionario corrispondano a quelli passati
        /// </summary>
        /// <param name="invoiceXml">xml della fattura</param>
        /// <param name="idNazione">Paese del Cessionario</param>
        /// <param name="codicePartIva">P.Iva del Cessionario</param>
        /// <param name="codiceFiscale">Cod.fiscale del Cessionario</param>
        /// <returns>True se le info passate corrispondono al Cessionario portatto nell'xml della fattura</returns>
        public static bool CheckCliente(string invoiceXml, string idNazione, string codicePartIva,
            string codiceFiscale)
        {
            var fattura = DeserializeFatturaElettronica(invoiceXml);
            string xmlLocalCodice;
            string xmlLocalIdNazione;
            string xmlLocalCodiceFiscale;
            if (fattura is FatturaOrdinaria fatturaOrdinaria)
            {
                xmlLocalCodice = fatturaOrdinaria.FatturaElettronicaHeader
                    .CessionarioCommittente.DatiAnagrafici.IdFiscaleIVA.IdCodice;
                xmlLocalIdNazione = fatturaOrdinaria.FatturaElettronicaHeader
                    .CessionarioCommittente.DatiAnagrafici.IdFiscaleIVA.IdPaese;
                xmlLocalCodiceFiscale = fatturaOrdinaria.FatturaElettronicaHeader
                    .CessionarioCommittente.DatiAnagrafici.CodiceFiscale;
            }
            else
            {
                // In the simplified format the buyer identifiers sit under IdentificativiFiscali,
                // not DatiAnagrafici as in the ordinary format.
                var fatturaSemplificata = (FatturaSemplificata)fattura;
                xmlLocalCodice = fatturaSemplificata.FatturaElettronicaHeader.CessionarioCommittente
                    .IdentificativiFiscali.IdFiscaleIVA.IdCodice;
                xmlLocalIdNazione = fatturaSemplificata.FatturaElettronicaHeader.CessionarioCommittente
                    .IdentificativiFiscali.IdFiscaleIVA.IdPaese;
                xmlLocalCodiceFiscale = fatturaSemplificata.FatturaElettronicaHeader.CessionarioCommittente
                    .IdentificativiFiscali.CodiceFiscale;
            }

            // Same rule as for the seller: the tax code alone is enough, or else country and VAT
            // number must both match. A null codiceFiscale matches no tax code here as well.
            return (codiceFiscale != null && xmlLocalCodiceFiscale == codiceFiscale) ||
                   (xmlLocalIdNazione == idNazione && xmlLocalCodice == codicePartIva);
        }
    }
}
