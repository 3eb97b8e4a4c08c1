// Stand-in for the FatturaElettronica library (no registry here serves it): the simplified invoice,
// read only as far as its header.
using System.Xml.Linq;
using FatturaElettronica.Common;
using FatturaElettronica.Core;

namespace FatturaElettronica.Semplificata
{
    public class FatturaSemplificata : FatturaBase
    {
        public FatturaSemplificata()
        {
            versione = Defaults.FormatoTrasmissione.Semplificata;
        }

        protected override XNamespace Namespace => "http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0";

        /// <summary>
        /// The library's simplified invoice also has a FatturaElettronicaBody list. With none here,
        /// body elements are skipped on reading.
        /// </summary>
        public FatturaElettronicaHeader FatturaElettronicaHeader { get; set; }
    }

    public class FatturaElettronicaHeader : BaseClassSerializable
    {
        public DatiTrasmissione DatiTrasmissione { get; set; }
        public CedentePrestatore CedentePrestatore { get; set; }
        public CessionarioCommittente CessionarioCommittente { get; set; }
    }

    public class CedentePrestatore : BaseClassSerializable
    {
        public IdFiscaleIVA IdFiscaleIVA { get; set; }
        public string CodiceFiscale { get; set; }
        public string Denominazione { get; set; }
    }

    public class CessionarioCommittente : BaseClassSerializable
    {
        public IdentificativiFiscali IdentificativiFiscali { get; set; }
    }

    public class IdentificativiFiscali : BaseClassSerializable
    {
        public IdFiscaleIVA IdFiscaleIVA { get; set; }
        public string CodiceFiscale { get; set; }
    }
}
