using System;
using System.IO;
using System.Linq;
using Xunit;

namespace JalnoRo.External.Tests
{
    public class InvoiceHelperTests
    {
        private readonly string InvoiceXml;

        public InvoiceHelperTests()
        {
            global::Tests.Servers.Start();
            global::Tests.Database.Load();
            // The constructor runs for each test, so every test sends its own transmission of the
            // same XML.
            InvoiceXml = new Absolute.FatturaElettronica.InvoiceGenerator<Npgsql.NpgsqlConnection>().GenerateInvoiceXml("F2026-1", "00042").Xml;
        }

        [Fact]
        public void TransmittedInvoiceComesBackWithStatusXmlAndEntities()
        {
            string token = global::Tests.Servers.Token;
            var sent = InvoiceHelper.TransmitInvoice(token, InvoiceXml);
            Assert.True(sent.IsValid, sent.ErrorComplete);
            // The name is the seller's country and VAT id, an underscore and the 00042 given to
            // the generator: IT + 01234567897 + _00042.xml.
            Assert.Equal("IT01234567897_00042.xml", sent.NomeFileSdi);

            // Status is looked up by the IdFattura the send returned, and it must give the one
            // upload id the send reported.
            var status = InvoiceHelper.GetInvoiceStatus(token, sent.IdFattura, null);
            Assert.True(status.IsValid, status.ErrorComplete);
            Assert.Equal(sent.SdiForwarderIdUpload, Assert.Single(status.Results).SdiForwarderIdUpload);

            var invoices = InvoiceHelper.GetInvoices(token, new GetInvoicesExternalWebApiRequest { InvoiceId = sent.IdFattura });
            Assert.True(invoices.IsValid, invoices.ErrorComplete);
            Assert.Equal(InvoiceXml, Assert.Single(invoices.Results).InvoiceXml);

            var entities = InvoiceHelper.GetInvoicesEntities(token, new GetInvoicesEntitiesExternalWebApiRequest { InvoiceFromDate = new DateTime(2026, 12, 1), InvoiceToDate = new DateTime(2026, 12, 1) });
            Assert.True(entities.IsValid, entities.ErrorComplete);
            // Selecting by the sent id keeps other invoices in the date range from mattering. The
            // two payments of 83.5 add up to the total of 167.
            var entity = entities.Results.Single(el => el.FatturaId == sent.IdFattura);
            Assert.Equal("CLIENTE SPA", entity.Anagrafica);
            Assert.Equal(new[] { "Consulenza", "Bollo" }, entity.Righe.Select(el => el.Descrizione).ToArray());
            Assert.Equal(new[] { 22m, 0m }, entity.CastellettiIva.Select(el => el.AliquotaIva).ToArray());
            Assert.Equal(new[] { 83.5m, 83.5m }, entity.Scadenze.Select(el => el.ImportoScadenza).ToArray());
            Assert.Equal(167m, entity.TotaleFattura);
        }

        [Fact]
        public void UnknownInvoiceStatusIsAnError()
        {
            var status = InvoiceHelper.GetInvoiceStatus(global::Tests.Servers.Token, "nessuna", null);
            Assert.False(status.IsValid);
            Assert.Contains("nessuna", status.ErrorComplete);
        }

        [Fact]
        public void WrongTokenIsRefusedWithItsText()
        {
            // The server's refusal text, which mentions Token, reaches ErrorComplete.
            var sent = InvoiceHelper.TransmitInvoice("altro", InvoiceXml);
            Assert.False(sent.IsValid);
            Assert.Contains("Token", sent.ErrorComplete);
        }

        [Fact]
        public void NoServerGivesTheErrorEntryWithItsCode()
        {
            // Nothing answers at that address. Sending gives one GEN entry, and reading entities
            // gives one GIG entry whose text is longer than two characters.
            Assert.Equal("GEN GIG True", global::Tests.Domains.Run(global::Tests.Domains.ApiSettings("http://127.0.0.1:1/Api/"), CallWithoutServer));
        }

        private static void CallWithoutServer()
        {
            var sent = InvoiceHelper.TransmitInvoice("t", "<a/>");
            var entities = InvoiceHelper.GetInvoicesEntities("t", new GetInvoicesEntitiesExternalWebApiRequest());
            AppDomain.CurrentDomain.SetData("answer", $"{sent.Errors.Single().Code} {entities.Errors.Single().Code} {entities.ErrorComplete.Length > 2}");
        }

        [Fact]
        public void EmptyAnswerIsAnErrorEntry()
        {
            global::Tests.Servers.StartEmptyBody();
            // Against a server that answers with an empty body, sending and status give GEN, while
            // the two invoice reads give GIG. Each answer must hold exactly one error, or Single
            // throws inside the callback.
            Assert.Equal("GEN GEN GIG GIG", global::Tests.Domains.Run(global::Tests.Domains.ApiSettings(global::Tests.Servers.EmptyBodyUrl + "Api/"), CallWithEmptyAnswers));
        }

        private static void CallWithEmptyAnswers()
        {
            var date = new DateTime(2026, 12, 1);
            var answers = new Models.ExternalWebApiResponse[]
            {
                InvoiceHelper.TransmitInvoice("t", "<a/>"),
                InvoiceHelper.GetInvoiceStatus("t", "x", null),
                InvoiceHelper.GetInvoices("t", new GetInvoicesExternalWebApiRequest { InvoiceFromDate = date }),
                InvoiceHelper.GetInvoicesEntities("t", new GetInvoicesEntitiesExternalWebApiRequest { InvoiceFromDate = date, InvoiceToDate = date })
            };
            AppDomain.CurrentDomain.SetData("answer", string.Join(" ", answers.Select(el => el.IsValid ? "valid" : el.Errors.Single().Code)));
        }

        [Fact]
        public void UnsetDatesEastOfUtcAreAnErrorEntry()
        {
            // The TZ variable puts the second domain east of UTC. With both requests' dates left
            // unset, each read gives a single GIG entry.
            Assert.Equal("GIG GIG", global::Tests.Domains.Run(global::Tests.Domains.ApiSettings("http://127.0.0.1:1/Api/"), CallWithUnsetDates, "Europe/Rome"));
        }

        private static void CallWithUnsetDates()
        {
            var invoices = InvoiceHelper.GetInvoices("t", new GetInvoicesExternalWebApiRequest());
            var entities = InvoiceHelper.GetInvoicesEntities("t", new GetInvoicesEntitiesExternalWebApiRequest());
            AppDomain.CurrentDomain.SetData("answer", $"{invoices.Errors.Single().Code} {entities.Errors.Single().Code}");
        }
    }
}
