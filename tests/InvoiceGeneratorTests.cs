/*
 * Generates the XML of the sample invoice from the PostgreSQL data and checks its sections. Most
 * tests first change the data through the afterDataRead callback. The constructor calls
 * Database.Load for each test, but its Lazy loads schema and sample once per AppDomain.
 * GenerateDocument fails the test on any generator error before parsing, and Values reads element
 * texts along a slash path. Two tests exercise DirectDapperHelper instead, one of them in a second
 * AppDomain with its own connection settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Absolute.FatturaElettronica.Dapper;
using Absolute.FatturaElettronica.Models;
using Npgsql;
using Xunit;

namespace Absolute.FatturaElettronica.Tests
{
    public class InvoiceGeneratorTests
    {
        /// <summary>
        /// Invoice id in the sample data; as read, the tests expect it to give valid XML.
        /// </summary>
        private const string Sample = "F2026-1";

        public InvoiceGeneratorTests()
        {
            global::Tests.Database.Load();
        }

        /// <summary>
        /// The callback gets the header, rows, VAT summaries, payments, linked documents and
        /// attachments as read. Whatever it changes is what the XML is built from.
        /// </summary>
        private static InvoiceGeneratorResponse Generate(string id, Action<FatturaView, IList<FatturaRigaView>, IList<FatturaIvaView>, IList<FatturaScadenzaView>, IList<FatturaDocumentoCollegatoView>, IList<FatturaAllegato>> afterDataRead = null)
        {
            return new InvoiceGenerator<NpgsqlConnection>().GenerateInvoiceXml(id, "00001", false, afterDataRead);
        }

        private static XDocument GenerateDocument(Action<FatturaView, IList<FatturaRigaView>, IList<FatturaIvaView>, IList<FatturaScadenzaView>, IList<FatturaDocumentoCollegatoView>, IList<FatturaAllegato>> afterDataRead)
        {
            var response = Generate(Sample, afterDataRead);
            Assert.True(response.IsValid, response.GetErrors());
            return XDocument.Parse(response.Xml);
        }

        /// <summary>
        /// Each name in the path steps from every current node to its children of that name. So
        /// "A/B" gives every B under every A in document order, and a missing name gives an empty
        /// array.
        /// </summary>
        private static string[] Values(XContainer from, string path) =>
            path.Split('/').Aggregate(new[] { from }.AsEnumerable(), (nodes, name) => nodes.SelectMany(n => n.Elements(name)))
                .Cast<XElement>().Select(e => e.Value).ToArray();

        [Fact]
        public void SampleInvoiceBecomesXmlThatTheHelperReadsBack()
        {
            var response = Generate(Sample);
            Assert.True(response.IsValid, response.GetErrors());
            // Seller and buyer are told apart: each check is true only for its own party's VAT id,
            // and null as the third argument matches neither.
            Assert.Equal("FPR12", FatturaElettronicaHelper.CheckFormatoTrasmissioneFromXml(response.Xml));
            Assert.True(FatturaElettronicaHelper.CheckFornitore(response.Xml, "IT", "01234567897", "X"));
            Assert.True(FatturaElettronicaHelper.CheckCliente(response.Xml, "IT", "09876543217", "X"));
            Assert.False(FatturaElettronicaHelper.CheckCliente(response.Xml, "IT", "01234567897", "X"));
            Assert.False(FatturaElettronicaHelper.CheckFornitore(response.Xml, "IT", "09876543217", null));
            Assert.False(FatturaElettronicaHelper.CheckCliente(response.Xml, "IT", "01234567897", null));

            var body = XDocument.Parse(response.Xml).Root.Element("FatturaElettronicaBody");
            Assert.Equal(new[] { "Consulenza", "Bollo" }, Values(body, "DatiBeniServizi/DettaglioLinee/Descrizione"));
            // Rates are written with two decimals, the zero rate included.
            Assert.Equal(new[] { "22.00", "0.00" }, Values(body, "DatiBeniServizi/DatiRiepilogo/AliquotaIVA"));
            Assert.Equal(new[] { "TP01" }, Values(body, "DatiPagamento/CondizioniPagamento"));
            Assert.Equal(new[] { "2026-12-31", "2027-01-31" }, Values(body, "DatiPagamento/DettaglioPagamento/DataScadenzaPagamento"));
            Assert.Equal(new[] { "1", "2" }, Values(body, "DatiGenerali/DatiOrdineAcquisto/RiferimentoNumeroLinea"));
            Assert.Equal(new[] { "RM" }, Values(body.Document.Root, "FatturaElettronicaHeader/CedentePrestatore/Sede/Provincia"));
        }

        [Fact]
        public void RuleBreakGivesValidatorErrorsAndNoXml()
        {
            // Two rule breaks at once: a two-character FatturaCodiceDestinatario and a null
            // NaturaId on the second row.
            var response = Generate(Sample, (head, rows, vat, payments, docs, attachments) =>
            {
                head.FatturaCodiceDestinatario = "AB";
                rows[1].NaturaId = null;
            });
            // A failed validation gives no Xml. The codes are sorted because the test does not
            // rely on the order the validator reports them in.
            Assert.False(response.IsValid);
            Assert.Null(response.Xml);
            Assert.Equal(new[] { "00400", "00427" }, response.Errors.Select(e => e.ErrorCode).OrderBy(c => c).ToArray());
        }

        [Fact]
        public void UnknownInvoiceGivesTheGeneralError()
        {
            // An id with no data gives one EGEN error rather than an exception.
            Assert.Equal("EGEN", Assert.Single(Generate("NESSUNA").Errors).ErrorCode);
        }

        [Fact]
        public void AttachmentAddedAfterReadingComesOutAsAllegati()
        {
            var allegato = GenerateDocument((head, rows, vat, payments, docs, attachments) =>
                attachments.Add(new FatturaAllegato { NomeAttachment = "ddt.pdf", FormatoAttachment = ".pdf", Attachment = new byte[] { 1, 2, 3 } }))
                .Root.Element("FatturaElettronicaBody").Element("Allegati");
            // The format loses its dot and is upper-cased, so ".pdf" becomes PDF. The bytes 1, 2,
            // 3 are written as base64 AQID.
            Assert.Equal("PDF", allegato.Element("FormatoAttachment").Value);
            Assert.Equal("AQID", allegato.Element("Attachment").Value);
        }

        [Fact]
        public void DapperHelperExecuteCommitsAndQueryReads()
        {
            // A fresh Guid keeps the row distinct, and FatturaId 'ALTRA' keeps it off the sample
            // invoice. Execute returns the affected row count, 1.
            var helper = new DirectDapperHelper<NpgsqlConnection>();
            string id = Guid.NewGuid().ToString();
            Assert.Equal(1, helper.Execute("INSERT INTO vwFattureScadenze (ScadenzaId, FatturaId, ImportoScadenza) VALUES (@Id, 'ALTRA', 12.5)", null, new { Id = id }));
            Assert.Equal(12.5m, Assert.Single(helper.Query<FatturaScadenzaView>("SELECT * FROM vwFattureScadenze WHERE ScadenzaId = @Id", new { Id = id })).ImportoScadenza);
        }

        [Fact]
        public void FailedStatementGivesItsConnectionBack()
        {
            // With Maximum Pool Size=1 and Timeout=3, a refused insert that kept its connection
            // would make the next query wait for the single pooled connection and fail after three
            // seconds. "refused 1" shows the insert failed and the query still found the one
            // sample row.
            Assert.Equal("refused 1", global::Tests.Domains.Run("<appSettings><add key=\"MainConnectionString\" value=\"Main\" /></appSettings><connectionStrings>" +
                "<add name=\"Main\" connectionString=\"Host=127.0.0.1;Port=54329;Username=postgres;Database=postgres;Maximum Pool Size=1;Timeout=3\" /></connectionStrings>", InsertTwiceThenQuery));
        }

        /// <summary>
        /// Runs in the second AppDomain, so it is static and hands its answer back with SetData.
        /// Inserting the existing sample id again is refused by the database.
        /// </summary>
        private static void InsertTwiceThenQuery()
        {
            var helper = new DirectDapperHelper<NpgsqlConnection>();
            string failure = "none";
            try { helper.Execute("INSERT INTO vwFatture (FatturaId) VALUES (@Id)", null, new { Id = Sample }); }
            catch (PostgresException) { failure = "refused"; }
            AppDomain.CurrentDomain.SetData("answer", failure + " " + helper.Query<FatturaView>("SELECT * FROM vwFatture WHERE FatturaId = @Id", new { Id = Sample }).Count());
        }

        [Fact]
        public void DiscountsSurchargesAndLineKinds()
        {
            var lines = GenerateDocument((head, rows, vat, payments, docs, attachments) =>
            {
                // Row discounts come first, then head discounts. A negative value becomes MG with
                // its absolute value, and a zero head discount is left out: 10, -5, 0, 2 give SC
                // 10.00, MG 5.00, SC 2.00.
                rows[0].Sconto = 10; rows[0].Sconto2 = -5; rows[0].TestaSconto = 0; rows[0].TestaSconto2 = 2;
                rows[0].SpesaAccessoria = true;
                rows[1].Sconto = null; rows[1].PrezzoUnitario = -50;
            }).Descendants("DettaglioLinee").ToList();
            Assert.Equal(new[] { "SC", "MG", "SC" }, Values(lines[0], "ScontoMaggiorazione/Tipo"));
            Assert.Equal(new[] { "10.00", "5.00", "2.00" }, Values(lines[0], "ScontoMaggiorazione/Percentuale"));
            // SpesaAccessoria gives AC on the first line, and the second line's negative price
            // gives SC.
            Assert.Equal(new[] { "AC", "SC" }, lines.Select(l => l.Element("TipoCessionePrestazione").Value).ToArray());
        }

        [Fact]
        public void LinesKeepTheirNumbersOnlyWhenAllHaveOne()
        {
            // Numbers are kept only when every row has one. With the second row's number null, the
            // lines are numbered from 1 and that row comes out first, so Bollo precedes
            // Consulenza.
            var kept = GenerateDocument((head, rows, vat, payments, docs, attachments) => { rows[0].NumeroRiga = 10; rows[1].NumeroRiga = 20; });
            Assert.Equal(new[] { "10", "20" }, Values(kept.Root, "FatturaElettronicaBody/DatiBeniServizi/DettaglioLinee/NumeroLinea"));
            var renumbered = GenerateDocument((head, rows, vat, payments, docs, attachments) => { rows[0].NumeroRiga = 10; rows[1].NumeroRiga = null; });
            Assert.Equal(new[] { "1", "2" }, Values(renumbered.Root, "FatturaElettronicaBody/DatiBeniServizi/DettaglioLinee/NumeroLinea"));
            Assert.Equal(new[] { "Bollo", "Consulenza" }, Values(renumbered.Root, "FatturaElettronicaBody/DatiBeniServizi/DettaglioLinee/Descrizione"));
        }

        [Fact]
        public void EnasarcoGoesOnTheFirstLineAfterTheIntent()
        {
            var lines = GenerateDocument((head, rows, vat, payments, docs, attachments) =>
            {
                head.FatturaEnasarco = true;
                head.FatturaEnasarcoImporto = 8.5m;
                // The first line gets its intent entry, then the CASSA-PREV entry with the amount
                // written as 8.50. The second line's intent text has no date and produces no
                // AltriDatiGestionali at all.
                rows[0].IntentoRiferimentoTesto = "12345";
                rows[0].IntentoRiferimentoData = new DateTime(2026, 1, 15);
                rows[1].IntentoRiferimentoTesto = "senza data";
            }).Descendants("DettaglioLinee").ToList();
            Assert.Equal(new[] { "INTENTO", "CASSA-PREV" }, Values(lines[0], "AltriDatiGestionali/TipoDato"));
            Assert.Equal(new[] { "2026-01-15" }, Values(lines[0], "AltriDatiGestionali/RiferimentoData"));
            Assert.Equal(new[] { "8.50" }, Values(lines[0], "AltriDatiGestionali/RiferimentoNumero"));
            Assert.Empty(lines[1].Elements("AltriDatiGestionali"));
        }

        [Fact]
        public void CausaleIsSplitIntoPiecesOf200()
        {
            // 450 characters come out as three Causale elements of 200, 200 and 50.
            var document = GenerateDocument((head, rows, vat, payments, docs, attachments) => head.Causale = new string('x', 450));
            Assert.Equal(new[] { 200, 200, 50 }, document.Descendants("Causale").Select(c => c.Value.Length).ToArray());
        }

        [Fact]
        public void LinkedDocumentsGoToTheSectionOfTheirType()
        {
            var generali = GenerateDocument((head, rows, vat, payments, docs, attachments) =>
            {
                // Clearing the sample's documents first leaves only these seven, one of each type.
                docs.Clear();
                foreach (var tipo in new[] { "CON", "COV", "RIC", "FAC", "DDT", "SAL", "ALT" })
                    docs.Add(new FatturaDocumentoCollegatoView { TipoDocumentoCollegatoId = tipo, IdDocumento = tipo + "-1", RiferimentoNumeroLinea = "2-x-1", Data = new DateTime(2026, 11, 1) });
            }).Descendants("DatiGenerali").Single();
            // Sections follow a fixed order, not the input order: SAL comes before DDT here. ALT
            // produces no section.
            Assert.Equal(new[] { "DatiGeneraliDocumento", "DatiContratto", "DatiConvenzione", "DatiRicezione", "DatiFattureCollegate", "DatiSAL", "DatiDDT" },
                generali.Elements().Select(e => e.Name.LocalName).ToArray());
            Assert.Equal(new[] { "FAC-1" }, Values(generali, "DatiFattureCollegate/IdDocumento"));
            // "2-x-1" yields the line numbers 2 and 1 in order, with the x dropped. DatiSAL takes
            // only the 2 as its phase, and for DDT the document id becomes NumeroDDT.
            Assert.Equal(new[] { "2", "1" }, Values(generali, "DatiContratto/RiferimentoNumeroLinea"));
            Assert.Equal(new[] { "DDT-1" }, Values(generali, "DatiDDT/NumeroDDT"));
            Assert.Equal(new[] { "2" }, Values(generali, "DatiSAL/RiferimentoFase"));
        }

        [Fact]
        public void PensionFundsTakeTheHighestVatRate()
        {
            Action<FatturaView, IList<FatturaRigaView>, IList<FatturaIvaView>, IList<FatturaScadenzaView>, IList<FatturaDocumentoCollegatoView>, IList<FatturaAllegato>> funds =
                (head, rows, vat, payments, docs, attachments) => { head.FatturaRivalsa = true; head.FatturaCassa = true; head.FatturaTipoCassaId = "TC04"; };
            var casse = GenerateDocument(funds).Descendants("DatiCassaPrevidenziale").ToList();
            Assert.Equal(new[] { "TC22", "TC04" }, casse.Select(c => c.Element("TipoCassa").Value).ToArray());
            Assert.All(casse, c => Assert.Equal("22.00", c.Element("AliquotaIVA").Value));
            Assert.All(casse, c => Assert.Null(c.Element("Natura")));

            var zero = GenerateDocument((head, rows, vat, payments, docs, attachments) =>
            {
                funds(head, rows, vat, payments, docs, attachments);
                // With the first VAT summary removed, each fund carries Natura N1.
                vat.RemoveAt(0);
            }).Descendants("DatiCassaPrevidenziale").ToList();
            Assert.All(zero, c => Assert.Equal("N1", c.Element("Natura").Value));
        }
    }
}
