/*
 * Flat record of a linked document in which every property is a string except the nullable Data
 * date. FatturaId ties each row to a parent record, and every property is virtual and settable,
 * with no logic or validation.
 */
using System;

namespace Absolute.FatturaElettronica.Models
{
    public class FatturaDocumentoCollegatoView
    {
        public virtual string DocumentoCollegatoId { get; set; }
        public virtual string FatturaId { get; set; }
        public virtual string TipoDocumentoCollegatoId { get; set; }
        public virtual string RiferimentoNumeroLinea { get; set; }
        public virtual string IdDocumento { get; set; }
        public virtual DateTime? Data { get; set; }
        public virtual string NumItem { get; set; }
        public virtual string CodiceCommessaConvenzione { get; set; }
        public virtual string CodiceCIG { get; set; }
        public virtual string CodiceCUP { get; set; }
    }

}
