/*
 * Flat record of one document header, with every value held as a settable property and grouped by
 * prefix. Fattura* fields describe the document itself, while Fornitore* and Cliente* hold two
 * parties with parallel address and identifier fields, and Intermediario* holds a third. Separate
 * blocks hold the Ritenuta, MarcaDaBollo, Rivalsa, Cassa and Enasarco values. FatturaRigaView,
 * FatturaIvaView, FatturaScadenzaView and FatturaDocumentoCollegatoView each carry a string
 * FatturaId like the one here. The class has no logic, so whoever fills it must keep totals and
 * related fields consistent.
 */
using System;

namespace Absolute.FatturaElettronica.Models
{
    public class FatturaView
    {
        public virtual string FatturaId { get; set; }
        public virtual string FatturaFormatoTrasmissioneId { get; set; }
        public virtual string FatturaCodiceDestinatario { get; set; }
        public virtual string FatturaPecDestinatario { get; set; }
        public virtual string FatturaTipoDocumentoId { get; set; }
        public virtual string FatturaDivisaId { get; set; }
        /// <summary>
        /// FatturaData is a non-nullable DateTime, so an unset instance holds DateTime.MinValue
        /// instead of null.
        /// </summary>
        public virtual DateTime FatturaData { get; set; }
        public virtual string FatturaNumero { get; set; }
        public virtual string Causale { get; set; }
        public virtual string Altri126RiferimentoAmministrazione { get; set; }
        public virtual string FornitoreNazioneId { get; set; }
        public virtual string FornitorePartitaIva { get; set; }
        /// <summary>
        /// FornitorePartitaIva and FornitoreNazionePartitaIvaId are separate values, and that
        /// country id is distinct from FornitoreNazioneId, so the two country fields may differ.
        /// </summary>
        public virtual string FornitoreNazionePartitaIvaId { get; set; }
        public virtual string FornitoreCodiceFiscale { get; set; }
        public virtual string FornitoreAnagrafica { get; set; }
        public virtual string FornitoreRegimeFiscaleId { get; set; }

        public virtual string FornitoreIndirizzo { get; set; }
        public virtual string FornitoreCap { get; set; }
        public virtual string FornitoreLocalita { get; set; }
        public virtual string FornitoreProvincia { get; set; }
        public virtual string FornitoreNumeroRea { get; set; }
        /// <summary>
        /// FornitoreCapitaleSociale is the only nullable decimal among the Fornitore* fields; all
        /// the others are strings.
        /// </summary>
        public virtual decimal? FornitoreCapitaleSociale { get; set; }
        public virtual string FornitoreStatoLiquidazioneId { get; set; }
        /// <summary>
        /// The Cliente* fields mirror the Fornitore* address and identifier fields but have no
        /// counterparts of FornitoreRegimeFiscaleId, FornitoreNumeroRea, FornitoreCapitaleSociale
        /// or FornitoreStatoLiquidazioneId.
        /// </summary>
        public virtual string ClienteNazioneId { get; set; }
        public virtual string ClientePartitaIva { get; set; }
        public virtual string ClienteNazionePartitaIvaId { get; set; }
        public virtual string ClienteCodiceFiscale { get; set; }
        public virtual string ClienteAnagrafica { get; set; }
        public virtual string ClienteIndirizzo { get; set; }
        public virtual string ClienteCap { get; set; }
        public virtual string ClienteLocalita { get; set; }
        public virtual string ClienteProvincia { get; set; }
        public virtual string IntermediarioPaese { get; set; }
        public virtual string IntermediarioCodice { get; set; }
        public virtual string IntermediarioCodiceFiscale { get; set; }
        public virtual string IntermediarioAnagrafica { get; set; }
        public virtual string SoggettoEmittente { get; set; }
        /// <summary>
        /// Each of the Ritenuta, MarcaDaBollo, Rivalsa, Cassa and Enasarco blocks starts with a
        /// non-nullable bool followed by nullable values, so a false flag can sit beside leftover
        /// amounts; nothing here ties them together.
        /// </summary>
        public virtual bool FatturaRitenuta { get; set; }
        public virtual string FatturaTipoRitenutaId { get; set; }
        public virtual decimal? FatturaTotaleRitenuta { get; set; }
        public virtual decimal? FatturaRitenutaPercentuale { get; set; }
        public virtual string FatturaCausalePagamentoId { get; set; }
        public virtual bool FatturaMarcaDaBollo { get; set; }
        public virtual decimal? FatturaMarcaDaBolloImporto { get; set; }
        public virtual bool FatturaRivalsa { get; set; }
        public virtual decimal? FatturaRivalsaInpsPercentuale { get; set; }
        public virtual decimal? FatturaRivalsaImporto { get; set; }
        public virtual decimal? FatturaRivalsaImponibile { get; set; }
        public virtual bool FatturaCassa { get; set; }
        public virtual string FatturaTipoCassaId { get; set; }
        public virtual decimal? FatturaCassaProfessionistiPercentuale { get; set; }
        public virtual decimal? FatturaCassaImporto { get; set; }
        public virtual decimal? FatturaCassaImponibile { get; set; }
        public virtual bool FatturaEnasarco { get; set; }
        public virtual decimal? FatturaEnasarcoPercentuale { get; set; }
        public virtual decimal? FatturaEnasarcoImporto { get; set; }
        public virtual decimal? FatturaEnasarcoImponibile { get; set; }
        /// <summary>
        /// FatturaTotaleFattura is non-nullable and defaults to zero, unlike the nullable
        /// FatturaArrotondamento beside it.
        /// </summary>
        public virtual decimal FatturaTotaleFattura { get; set; }
        public virtual decimal? FatturaArrotondamento { get; set; }
        public virtual string FatturaCausaleTrasporto { get; set; }
        /// <summary>
        /// FatturaColli is a nullable int, the only integer property in the class.
        /// </summary>
        public virtual int? FatturaColli { get; set; }
        public virtual string FatturaModalitaPagamentoId { get; set; }
        public virtual string FatturaBanca { get; set; }
        /// <summary>
        /// FatturaIban, FatturaAbi, FatturaCab and FatturaBic are plain strings with no format
        /// check.
        /// </summary>
        public virtual string FatturaIban { get; set; }
        public virtual string FatturaAbi { get; set; }
        public virtual string FatturaCab { get; set; }
        public virtual string FatturaBic { get; set; }
        /// <summary>
        /// These last four properties are not virtual, unlike all the others, so a subclass cannot
        /// override them.
        /// </summary>
        public decimal? FatturaPesoLordo { get; set; }
        public string FatturaUnitaMisuraPeso { get; set; }
        public string FatturaTrasporto { get; set; }
        public string FatturaAspetto { get; set; }
    }
}
