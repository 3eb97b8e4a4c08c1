/*
 * Checks FatturaElettronicaHelper on a hand-written simplified invoice (FSM10) whose seller has a
 * VAT id and whose buyer has only a tax code. It also checks the name, XML and date cleaners.
 */
using System;
using System.Text;
using Xunit;

namespace Absolute.FatturaElettronica.Tests
{
    public class FatturaElettronicaHelperTests
    {
        private const string Semplificata =
            "<p:FatturaElettronica versione=\"FSM10\" xmlns:p=\"http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0\">" +
            "<FatturaElettronicaHeader><DatiTrasmissione><FormatoTrasmissione>FSM10</FormatoTrasmissione></DatiTrasmissione>" +
            "<CedentePrestatore><IdFiscaleIVA><IdPaese>IT</IdPaese><IdCodice>01234567897</IdCodice></IdFiscaleIVA><Denominazione>ACME</Denominazione></CedentePrestatore>" +
            "<CessionarioCommittente><IdentificativiFiscali><CodiceFiscale>RSSMRA80A01H501U</CodiceFiscale></IdentificativiFiscali></CessionarioCommittente>" +
            "</FatturaElettronicaHeader><FatturaElettronicaBody><DatiGenerali /></FatturaElettronicaBody></p:FatturaElettronica>";

        [Fact]
        public void SimplifiedInvoiceIsReadForSellerAndBuyer()
        {
            // GetString of the UTF-8 preamble yields the single character U+FEFF, so the helpers
            // must read XML that starts with a byte-order mark.
            string xml = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble()) + Semplificata;
            Assert.Equal("FSM10", FatturaElettronicaHelper.CheckFormatoTrasmissioneFromXml(xml));
            Assert.IsType<global::FatturaElettronica.Semplificata.FatturaSemplificata>(FatturaElettronicaHelper.DeserializeFatturaElettronica(xml));
            // The seller matches on country and VAT code alone, so an unrelated third argument
            // still gives true, while another country gives false.
            Assert.True(FatturaElettronicaHelper.CheckFornitore(xml, "IT", "01234567897", "ALTRO"));
            Assert.False(FatturaElettronicaHelper.CheckFornitore(xml, "FR", "01234567897", "ALTRO"));
            // The buyer has no VAT id, so here the match comes from the third argument equalling
            // its CodiceFiscale.
            Assert.True(FatturaElettronicaHelper.CheckCliente(xml, "IT", "00000000000", "RSSMRA80A01H501U"));
            Assert.False(FatturaElettronicaHelper.CheckCliente(xml, "IT", "00000000000", "ALTRO"));
        }

        [Fact]
        public void XmlWithoutFormatIsRefused()
        {
            // Assert.Throws wants exactly Exception, not a subclass, when FormatoTrasmissione is
            // absent.
            Assert.Throws<Exception>(() => FatturaElettronicaHelper.CheckFormatoTrasmissioneFromXml("<a><DatiTrasmissione /></a>"));
        }

        [Fact]
        public void CleanersAndSqlDateRange()
        {
            Assert.Equal("a_b", FatturaElettronicaHelper.CleanFileName("a/b"));
            // Byte-order marks are removed wherever they occur, not only at the start.
            Assert.Equal("<a/><b/>", FatturaElettronicaHelper.CleanXml("\uFEFF<a/>\uFEFF<b/>"));
            // Both DateTime.MinValue and null give null, and a date in 2026 comes back unchanged.
            Assert.Null(FatturaElettronicaHelper.IsValidSqlDateTime(DateTime.MinValue));
            Assert.Null(FatturaElettronicaHelper.IsValidSqlDateTime(null));
            Assert.Equal(new DateTime(2026, 12, 1), FatturaElettronicaHelper.IsValidSqlDateTime(new DateTime(2026, 12, 1)));
        }
    }
}
