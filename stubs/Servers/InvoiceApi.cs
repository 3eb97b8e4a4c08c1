// Stand-in for the external e-invoicing web API (External/ routes) that JalnoRo.External's
// InvoiceHelper calls: keeps transmitted invoices in memory and answers with JalnoRo.External's own
// response types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using FatturaElettronica.Ordinaria;
using JalnoRo.External;
using JalnoRo.External.Models;

namespace StandIn
{
    public class InvoiceApi
    {
        private class Stored
        {
            public JalnoRo.External.GetInvoicesExternalResult Result;
            public FatturaOrdinaria Fattura;
        }

        private readonly string token;
        private readonly List<Stored> invoices = new List<Stored>();

        public InvoiceApi(string token)
        {
            this.token = token;
        }

        public string Answer(string route, string requestToken, string body)
        {
            if (requestToken != token)
                return JsonSerializer.Serialize(ExternalWebApiResponseHelper.CreateError("TOKEN", "Token non valido"));
            lock (invoices)
            {
                switch (route)
                {
                    case "TransmitInvoice":
                        return JsonSerializer.Serialize(Transmit(JsonSerializer.Deserialize<SendInvoiceRequest>(body)));
                    case "GetInvoiceStatus":
                        var statusRequest = JsonSerializer.Deserialize<GetInvoiceStatusRequest>(body);
                        var status = Select(statusRequest.InvoiceId, null, null);
                        if (status == null)
                            return JsonSerializer.Serialize(ExternalWebApiResponseHelper.CreateError("NOTFOUND", "Fattura non trovata: " + statusRequest.InvoiceId));
                        var statusResponse = ExternalWebApiResponseHelper.CreateSuccess<JalnoRo.External.Models.GetInvoiceStatusExternalWebApiResponse>();
                        foreach (var el in status)
                        {
                            var result = new JalnoRo.External.Models.GetInvoiceStatusExternalResult
                            {
                                IdFattura = el.Result.IdFattura,
                                IdStatoSpedizione = el.Result.IdStatoSpedizione,
                                StatoSpedizione = el.Result.StatoSpedizione,
                                StatoFattura = el.Result.StatoFattura
                            };
                            result.CopySdiForwarderDataFrom(el.Result);
                            statusResponse.Results.Add(result);
                        }
                        return JsonSerializer.Serialize(statusResponse);
                    case "GetInvoices":
                        var invoicesRequest = JsonSerializer.Deserialize<GetInvoicesRequest>(body);
                        var found = Select(invoicesRequest.InvoiceId, invoicesRequest.InvoiceFromDate, null) ?? new List<Stored>();
                        var invoicesResponse = ExternalWebApiResponseHelper.CreateSuccess<JalnoRo.External.GetInvoicesExternalWebApiResponse>();
                        invoicesResponse.Results.AddRange(found.Select(el => el.Result));
                        return JsonSerializer.Serialize(invoicesResponse);
                    case "GetInvoicesEntities":
                        var entitiesRequest = JsonSerializer.Deserialize<GetInvoicesEntitiesRequest>(body);
                        var entitiesResponse = ExternalWebApiResponseHelper.CreateSuccess<JalnoRo.External.Models.GetInvoicesEntitiesExternalWebApiResponse>();
                        entitiesResponse.Results.AddRange(Select(null, entitiesRequest.InvoiceFromDate, entitiesRequest.InvoiceToDate).Select(ToModel));
                        return JsonSerializer.Serialize(entitiesResponse);
                    default:
                        return JsonSerializer.Serialize(ExternalWebApiResponseHelper.CreateError("ROUTE", "Metodo sconosciuto: " + route));
                }
            }
        }

        private JalnoRo.External.Models.SendInvoiceExternalWebApiResponse Transmit(SendInvoiceRequest request)
        {
            var fattura = new FatturaOrdinaria();
            try
            {
                string xml = StringCompressorHelper.DecompressString(request.InvoiceBase64GZipped);
                fattura.ReadXml(XmlReader.Create(new StringReader(xml)));
            }
            catch (Exception ex)
            {
                return ExternalWebApiResponseHelper.CreateError<JalnoRo.External.Models.SendInvoiceExternalWebApiResponse>("XML", "Fattura non leggibile: " + ex.Message);
            }
            var trasmissione = fattura.FatturaElettronicaHeader.DatiTrasmissione;
            var stored = new Stored
            {
                Fattura = fattura,
                Result = new JalnoRo.External.GetInvoicesExternalResult
                {
                    IdFattura = Guid.NewGuid().ToString(),
                    IdStatoSpedizione = "INV",
                    StatoSpedizione = "Inviata",
                    StatoFattura = "Trasmessa",
                    SdiForwarderName = "StandIn",
                    SdiForwarderIdUpload = Guid.NewGuid().ToString(),
                    SdiForwarderDataTrasmissione = DateTime.UtcNow,
                    NomeFileSdi = $"{trasmissione.IdTrasmittente.IdPaese}{trasmissione.IdTrasmittente.IdCodice}_{trasmissione.ProgressivoInvio}.xml",
                    InvoiceXml = request.InvoiceBase64GZipped
                }
            };
            invoices.Add(stored);
            var response = ExternalWebApiResponseHelper.CreateSuccess<JalnoRo.External.Models.SendInvoiceExternalWebApiResponse>();
            response.IdFattura = stored.Result.IdFattura;
            response.CopySdiForwarderDataFrom(stored.Result);
            return response;
        }

        /// <summary>
        /// The invoice with the given id (null when there is none), or else those dated in the range.
        /// </summary>
        private List<Stored> Select(string invoiceId, DateTime? from, DateTime? to)
        {
            if (!string.IsNullOrEmpty(invoiceId))
            {
                var one = invoices.Where(el => el.Result.IdFattura == invoiceId).ToList();
                return one.Any() ? one : null;
            }
            return invoices.Where(el => el.Fattura.FatturaElettronicaBody.Any(body =>
                (from == null || body.DatiGenerali.DatiGeneraliDocumento.Data >= from.Value.Date) &&
                (to == null || body.DatiGenerali.DatiGeneraliDocumento.Data <= to.Value.Date))).ToList();
        }

        private static InvoiceModelResult ToModel(Stored stored)
        {
            var body = stored.Fattura.FatturaElettronicaBody.First();
            var documento = body.DatiGenerali.DatiGeneraliDocumento;
            var cliente = stored.Fattura.FatturaElettronicaHeader.CessionarioCommittente;
            var model = new InvoiceModelResult
            {
                FatturaId = stored.Result.IdFattura,
                TipoDocumentoId = documento.TipoDocumento,
                DivisaId = documento.Divisa,
                FormatoTrasmissioneId = stored.Fattura.FatturaElettronicaHeader.DatiTrasmissione.FormatoTrasmissione,
                Numero = documento.Numero,
                NumeroCompleto = documento.Numero,
                Data = documento.Data,
                Anno = documento.Data.Year,
                Anagrafica = cliente.DatiAnagrafici.Anagrafica.Denominazione,
                Indirizzo = cliente.Sede.Indirizzo,
                Localita = cliente.Sede.Comune,
                CAP = cliente.Sede.CAP,
                Provincia = cliente.Sede.Provincia,
                NazioneId = cliente.Sede.Nazione,
                NazionePartitaIvaId = cliente.DatiAnagrafici.IdFiscaleIVA.IdPaese,
                PartitaIVA = cliente.DatiAnagrafici.IdFiscaleIVA.IdCodice,
                CodiceFiscale = cliente.DatiAnagrafici.CodiceFiscale,
                Causale = string.Concat(documento.Causale),
                TotaleImponibile = body.DatiBeniServizi.DatiRiepilogo.Sum(el => el.ImponibileImporto),
                TotaleImposta = body.DatiBeniServizi.DatiRiepilogo.Sum(el => el.Imposta),
                TotaleRitenuta = documento.DatiRitenuta.Sum(el => el.ImportoRitenuta),
                DataOraSdiData = stored.Result.SdiForwarderDataTrasmissione
            };
            model.TotaleFattura = documento.ImportoTotaleDocumento ?? model.TotaleImponibile + model.TotaleImposta;
            model.Righe.AddRange(body.DatiBeniServizi.DettaglioLinee.Select(el => new InvoiceRowModelResult
            {
                NaturaId = el.Natura,
                Codice = el.CodiceArticolo.Select(c => c.CodiceValore).FirstOrDefault(),
                Descrizione = el.Descrizione,
                Quantita = el.Quantita.GetValueOrDefault(),
                UnitaDiMisura = el.UnitaMisura,
                PrezzoUnitario = el.PrezzoUnitario,
                PrezzoImponibile = el.PrezzoTotale,
                PrezzoTotale = el.PrezzoTotale,
                AliquotaIva = el.AliquotaIVA,
                SpesaAccessoria = el.TipoCessionePrestazione == "AC"
            }));
            model.CastellettiIva.AddRange(body.DatiBeniServizi.DatiRiepilogo.Select(el => new InvoiceVatCastleModelResult
            {
                NaturaId = el.Natura,
                AliquotaIva = el.AliquotaIVA,
                RiferimentoNormativo = el.RiferimentoNormativo,
                SpeseAccessorie = el.SpeseAccessorie.GetValueOrDefault(),
                ImponibileImporto = el.ImponibileImporto,
                Imposta = el.Imposta
            }));
            model.Scadenze.AddRange(body.DatiPagamento.SelectMany(el => el.DettaglioPagamento).Select(el => new InvoiceDeadlineModelResult
            {
                DataScadenza = el.DataScadenzaPagamento,
                ImportoScadenza = el.ImportoPagamento
            }));
            return model;
        }
    }
}
