/*
 * Generates the invoice XML over Npgsql connections and, when the result is invalid, prints its
 * errors and stops. Otherwise the invoice's row in vwFatture supplies the customer's country, VAT
 * number and tax code to both customer checks, and its date to the entity search. Among the web
 * calls TransmitInvoice must come first, because the IdFattura it returns keys the status and
 * invoice lookups. Every call uses Token.
 */
using System;
using System.Linq;
using Absolute.FatturaElettronica;
using Absolute.FatturaElettronica.Dapper;
using Absolute.FatturaElettronica.Models;
using Absolute.FatturaElettronica.Services;
using JalnoRo.External;
using Npgsql;

namespace Example
{
    /// <summary>
    /// Example.exe invoiceId progressivoInvio: generates the invoice, checks it, asks VIES about the
    /// customer and sends it through the e-invoicing API, printing each answer.
    /// </summary>
    public static class Program
    {
        private const string Token = "example-token";

        public static void Main(string[] args)
        {
            var generated = new InvoiceGenerator<NpgsqlConnection>().GenerateInvoiceXml(args[0], args[1]);
            if (!generated.IsValid)
            {
                Console.WriteLine("GenerateInvoiceXml errors:" + Environment.NewLine + generated.GetErrors());
                return;
            }
            string xml = generated.Xml;
            Console.WriteLine(xml);

            // Single throws unless exactly one view row matches args[0], so a missing or
            // duplicated invoice row ends the run here.
            var head = new DirectDapperHelper<NpgsqlConnection>().Query<FatturaView>(
                "SELECT * FROM vwFatture WHERE FatturaId = @FatturaId", new { FatturaId = args[0] }).Single();
            Console.WriteLine("CheckCliente: " + FatturaElettronicaHelper.CheckCliente(xml, head.ClienteNazionePartitaIvaId, head.ClientePartitaIva, head.ClienteCodiceFiscale));

            var vat = new VatFinderService().CheckVat(head.ClienteNazionePartitaIvaId + head.ClientePartitaIva);
            Console.WriteLine($"CheckVat: valid={vat.Valid} name={vat.Name} address={vat.Address}");

            var sent = InvoiceHelper.TransmitInvoice(Token, xml);
            Console.WriteLine("TransmitInvoice: " + JsonSerializer.Serialize(sent));
            Console.WriteLine("GetInvoiceStatus: " + JsonSerializer.Serialize(InvoiceHelper.GetInvoiceStatus(Token, sent.IdFattura, null)));
            var invoices = InvoiceHelper.GetInvoices(Token, new GetInvoicesExternalWebApiRequest { InvoiceId = sent.IdFattura });
            // sameXml is true when every result's InvoiceXml equals the generated text, and also
            // when there are no results.
            Console.WriteLine($"GetInvoices: valid={invoices.IsValid} results={invoices.Results.Count} sameXml={invoices.Results.All(el => el.InvoiceXml == xml)}");
            var entities = InvoiceHelper.GetInvoicesEntities(Token, new GetInvoicesEntitiesExternalWebApiRequest { InvoiceFromDate = head.FatturaData, InvoiceToDate = head.FatturaData });
            Console.WriteLine("GetInvoicesEntities: " + JsonSerializer.Serialize(entities));
        }
    }
}
