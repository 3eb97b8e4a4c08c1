// Stand-in for the FatturaElettronica library (no registry here serves it): the ordinary invoice
// (FPA12/FPR12), its elements in the order of ../shared/fatturapa.md.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using FatturaElettronica.Common;
using FatturaElettronica.Core;
using FatturaElettronica.Defaults;

namespace FatturaElettronica.Ordinaria
{
    public class FatturaOrdinaria : FatturaBase
    {
        protected override XNamespace Namespace => "http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2";

        public FatturaElettronicaHeader FatturaElettronicaHeader { get; set; }
        public List<FatturaElettronicaBody.FatturaElettronicaBody> FatturaElettronicaBody { get; set; }

        public static FatturaOrdinaria CreateInstance(Instance instance)
        {
            var formato = instance == Instance.PubblicaAmministrazione
                ? Defaults.FormatoTrasmissione.PubblicaAmministrazione
                : Defaults.FormatoTrasmissione.Privati;
            var fattura = new FatturaOrdinaria { versione = formato };
            fattura.FatturaElettronicaHeader.DatiTrasmissione.FormatoTrasmissione = formato;
            return fattura;
        }
    }

    /// <summary>
    /// The library's header also has RappresentanteFiscale after CedentePrestatore. This stub has
    /// none.
    /// </summary>
    public class FatturaElettronicaHeader : BaseClassSerializable
    {
        public DatiTrasmissione DatiTrasmissione { get; set; }
        public CedentePrestatore CedentePrestatore { get; set; }
        public CessionarioCommittente CessionarioCommittente { get; set; }
        public TerzoIntermediarioOSoggettoEmittente TerzoIntermediarioOSoggettoEmittente { get; set; }
        public string SoggettoEmittente { get; set; }
    }

    /// <summary>
    /// Only Denominazione here. The library's Anagrafica also has Nome, Cognome, Titolo and
    /// CodEORI, which this stub skips when reading.
    /// </summary>
    public class Anagrafica : BaseClassSerializable
    {
        public string Denominazione { get; set; }
    }

    public class DatiAnagrafici : BaseClassSerializable
    {
        public IdFiscaleIVA IdFiscaleIVA { get; set; }
        public string CodiceFiscale { get; set; }
        public Anagrafica Anagrafica { get; set; }
    }

    public class DatiAnagraficiCedente : DatiAnagrafici
    {
        public string RegimeFiscale { get; set; }
    }

    /// <summary>
    /// The library's Sede also has NumeroCivico after Indirizzo. This stub lacks it, so a house
    /// number is neither written nor kept on reading.
    /// </summary>
    public class Sede : BaseClassSerializable
    {
        public string Indirizzo { get; set; }
        public string CAP { get; set; }
        public string Comune { get; set; }
        public string Provincia { get; set; }
        public string Nazione { get; set; }
    }

    public class IscrizioneREA : BaseClassSerializable
    {
        public string Ufficio { get; set; }
        public string NumeroREA { get; set; }
        public decimal? CapitaleSociale { get; set; }
        public string StatoLiquidazione { get; set; }
    }

    public class CedentePrestatore : BaseClassSerializable
    {
        public DatiAnagraficiCedente DatiAnagrafici { get; set; }
        public Sede Sede { get; set; }
        public IscrizioneREA IscrizioneREA { get; set; }
        public string RiferimentoAmministrazione { get; set; }
    }

    public class CessionarioCommittente : BaseClassSerializable
    {
        public DatiAnagrafici DatiAnagrafici { get; set; }
        public Sede Sede { get; set; }
    }

    public class TerzoIntermediarioOSoggettoEmittente : BaseClassSerializable
    {
        public DatiAnagrafici DatiAnagrafici { get; set; }
    }
}

namespace FatturaElettronica.Ordinaria.FatturaElettronicaBody
{
    /// <summary>
    /// The library's body also has DatiVeicoli between DatiBeniServizi and DatiPagamento. This stub
    /// has none.
    /// </summary>
    public class FatturaElettronicaBody : BaseClassSerializable
    {
        public DatiGenerali.DatiGenerali DatiGenerali { get; set; }
        public DatiBeniServizi.DatiBeniServizi DatiBeniServizi { get; set; }
        public List<DatiPagamento.DatiPagamento> DatiPagamento { get; set; }
        public List<Allegati> Allegati { get; set; }
    }
}

namespace FatturaElettronica.Ordinaria.FatturaElettronicaBody.DatiGenerali
{
    public class DatiGenerali : BaseClassSerializable
    {
        public DatiGeneraliDocumento DatiGeneraliDocumento { get; set; }
        public List<DatiOrdineAcquisto> DatiOrdineAcquisto { get; set; }
        public List<DatiContratto> DatiContratto { get; set; }
        public List<DatiConvenzione> DatiConvenzione { get; set; }
        public List<DatiRicezione> DatiRicezione { get; set; }
        public List<DatiFattureCollegate> DatiFattureCollegate { get; set; }
        public List<DatiSAL> DatiSAL { get; set; }
        public List<DatiDDT> DatiDDT { get; set; }
        public DatiTrasporto DatiTrasporto { get; set; }
    }

    public class DatiGeneraliDocumento : BaseClassSerializable
    {
        public string TipoDocumento { get; set; }
        public string Divisa { get; set; }
        public DateTime Data { get; set; }
        public string Numero { get; set; }
        public List<DatiRitenuta> DatiRitenuta { get; set; }
        public DatiBollo DatiBollo { get; set; }
        public List<DatiCassaPrevidenziale> DatiCassaPrevidenziale { get; set; }
        public decimal? ImportoTotaleDocumento { get; set; }
        public decimal? Arrotondamento { get; set; }
        public List<string> Causale { get; set; }
    }

    public class DatiRitenuta : BaseClassSerializable
    {
        public string TipoRitenuta { get; set; }
        public decimal ImportoRitenuta { get; set; }
        public decimal AliquotaRitenuta { get; set; }
        public string CausalePagamento { get; set; }
    }

    public class DatiBollo : BaseClassSerializable
    {
        public string BolloVirtuale { get; set; }
        public decimal? ImportoBollo { get; set; }
    }

    public class DatiCassaPrevidenziale : BaseClassSerializable
    {
        public string TipoCassa { get; set; }
        public decimal AlCassa { get; set; }
        public decimal ImportoContributoCassa { get; set; }
        public decimal? ImponibileCassa { get; set; }
        public decimal AliquotaIVA { get; set; }
        public string Ritenuta { get; set; }
        public string Natura { get; set; }
    }

    /// <summary>
    /// The fields shared by purchase orders, contracts, agreements, receipts and linked invoices.
    /// </summary>
    public abstract class DatiDocumento : BaseClassSerializable
    {
        public List<int> RiferimentoNumeroLinea { get; set; }
        public string IdDocumento { get; set; }
        public DateTime? Data { get; set; }
        public string NumItem { get; set; }
        public string CodiceCommessaConvenzione { get; set; }
        public string CodiceCUP { get; set; }
        public string CodiceCIG { get; set; }
    }

    public class DatiOrdineAcquisto : DatiDocumento { }
    public class DatiContratto : DatiDocumento { }
    public class DatiConvenzione : DatiDocumento { }
    public class DatiRicezione : DatiDocumento { }
    public class DatiFattureCollegate : DatiDocumento { }

    public class DatiSAL : BaseClassSerializable
    {
        public int RiferimentoFase { get; set; }
    }

    public class DatiDDT : BaseClassSerializable
    {
        public string NumeroDDT { get; set; }
        public DateTime DataDDT { get; set; }
        public List<int> RiferimentoNumeroLinea { get; set; }
    }

    public class DatiTrasporto : BaseClassSerializable
    {
        public string MezzoTrasporto { get; set; }
        public string CausaleTrasporto { get; set; }
        public int? NumeroColli { get; set; }
        public string Descrizione { get; set; }
        public string UnitaMisuraPeso { get; set; }
        public decimal? PesoLordo { get; set; }
    }
}

namespace FatturaElettronica.Ordinaria.FatturaElettronicaBody.DatiBeniServizi
{
    public class DatiBeniServizi : BaseClassSerializable
    {
        public List<DettaglioLinee> DettaglioLinee { get; set; }
        public List<DatiRiepilogo> DatiRiepilogo { get; set; }
    }

    public class DettaglioLinee : BaseClassSerializable
    {
        public int NumeroLinea { get; set; }
        public string TipoCessionePrestazione { get; set; }
        public List<CodiceArticolo> CodiceArticolo { get; set; }
        public string Descrizione { get; set; }
        public decimal? Quantita { get; set; }
        public string UnitaMisura { get; set; }
        public decimal PrezzoUnitario { get; set; }
        public List<ScontoMaggiorazione> ScontoMaggiorazione { get; set; }
        public decimal PrezzoTotale { get; set; }
        public decimal AliquotaIVA { get; set; }
        public string Ritenuta { get; set; }
        public string Natura { get; set; }
        public List<AltriDatiGestionali> AltriDatiGestionali { get; set; }
    }

    public class CodiceArticolo : BaseClassSerializable
    {
        public string CodiceTipo { get; set; }
        public string CodiceValore { get; set; }
    }

    /// <summary>
    /// The library also has Importo here, after Percentuale. A discount given as an amount is lost
    /// when this stub reads it.
    /// </summary>
    public class ScontoMaggiorazione : BaseClassSerializable
    {
        public string Tipo { get; set; }
        public decimal? Percentuale { get; set; }
    }

    public class AltriDatiGestionali : BaseClassSerializable
    {
        public string TipoDato { get; set; }
        public string RiferimentoTesto { get; set; }
        public decimal? RiferimentoNumero { get; set; }
        public DateTime? RiferimentoData { get; set; }
    }

    public class DatiRiepilogo : BaseClassSerializable
    {
        public decimal AliquotaIVA { get; set; }
        public string Natura { get; set; }
        public decimal? SpeseAccessorie { get; set; }
        public decimal? Arrotondamento { get; set; }
        public decimal ImponibileImporto { get; set; }
        public decimal Imposta { get; set; }
        public string EsigibilitaIVA { get; set; }
        public string RiferimentoNormativo { get; set; }
    }
}

namespace FatturaElettronica.Ordinaria.FatturaElettronicaBody.DatiPagamento
{
    public class DatiPagamento : BaseClassSerializable
    {
        public string CondizioniPagamento { get; set; }
        public List<DettaglioPagamento> DettaglioPagamento { get; set; }
    }

    public class DettaglioPagamento : BaseClassSerializable
    {
        public string ModalitaPagamento { get; set; }
        public DateTime? DataScadenzaPagamento { get; set; }
        public decimal ImportoPagamento { get; set; }
        public string IstitutoFinanziario { get; set; }
        public string IBAN { get; set; }
        public string ABI { get; set; }
        public string CAB { get; set; }
        public string BIC { get; set; }
    }
}
