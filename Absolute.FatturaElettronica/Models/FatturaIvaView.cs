/*
 * Flat record keyed by IvaId and tied to a parent through FatturaId. Aliquota, ImponibileImporto
 * and Imposta are non-nullable decimals that hold zero when unset, while SpeseAccessorie and
 * Arrotondamento are nullable and hold null.
 */
namespace Absolute.FatturaElettronica.Models
{
    public class FatturaIvaView
    {
        public virtual string IvaId { get; set; }
        public virtual string FatturaId { get; set; }
        public virtual string NaturaId { get; set; }
        public virtual decimal Aliquota { get; set; }
        public virtual decimal? SpeseAccessorie { get; set; }
        public virtual decimal ImponibileImporto { get; set; }
        public virtual decimal Imposta { get; set; }
        public virtual decimal? Arrotondamento { get; set; }
        public virtual string TipoEsigibilitaIvaId { get; set; }
        public virtual string TipoIva { get; set; }
        public virtual string DescrizioneIva { get; set; }
    }


}
