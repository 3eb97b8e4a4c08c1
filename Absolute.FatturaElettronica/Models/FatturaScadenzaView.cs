/*
 * Flat record of one dated amount keyed by ScadenzaId and tied to a parent through FatturaId, with
 * both date and amount nullable.
 */
using System;

namespace Absolute.FatturaElettronica.Models
{
    public class FatturaScadenzaView
    {
        public virtual string ScadenzaId { get; set; }
        public virtual string FatturaId { get; set; }
        public virtual DateTime? DataScadenza { get; set; }
        public virtual decimal? ImportoScadenza { get; set; }
    }
}
