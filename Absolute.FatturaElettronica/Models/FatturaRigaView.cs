/*
 * Flat record of one line, keyed by RigaId, tied to a parent through FatturaId and numbered by the
 * nullable NumeroRiga. Every numeric field is nullable, so an absent quantity, price or discount
 * stays null rather than zero. SpesaAccessoria and ArticoloNonImponibile are the only plain bools,
 * and they default to false.
 */
using System;

namespace Absolute.FatturaElettronica.Models
{
    public class FatturaRigaView
    {
        public virtual string RigaId { get; set; }
        public virtual string FatturaId { get; set; }
        public virtual int? NumeroRiga { get; set; }
        public virtual string NaturaId { get; set; }
        public virtual string Codice { get; set; }
        public virtual string Descrizione { get; set; }
        public virtual string Opzioni { get; set; }
        public virtual decimal? Quantita { get; set; }
        public virtual string Um { get; set; }
        public virtual decimal? PrezzoUnitario { get; set; }
        public virtual decimal? Sconto { get; set; }
        public virtual decimal? Sconto2 { get; set; }
        /// <summary>
        /// TestaSconto and TestaSconto2 are nullable values kept separate from the line's own
        /// Sconto and Sconto2, and nothing here combines them.
        /// </summary>
        public virtual decimal? TestaSconto { get; set; }
        public virtual decimal? TestaSconto2 { get; set; }
        public virtual bool SpesaAccessoria { get; set; }
        public virtual decimal? PrezzoImponibile { get; set; }
        public virtual decimal? PrezzoTotale { get; set; }
        public virtual decimal? AliquotaIva { get; set; }
        public virtual bool ArticoloNonImponibile { get; set; }
        /// <summary>
        /// EsenteRitenuta is a nullable bool, so it can also be left unset, unlike the two plain
        /// bools in this class.
        /// </summary>
        public virtual bool? EsenteRitenuta { get; set; }
        public virtual DateTime? IntentoRiferimentoData { get; set; }
        public virtual string IntentoRiferimentoTesto { get; set; }
    }

}
