// Stand-in for the FatturaElettronica library (no registry here serves it): the invoice root element,
// its defaults and the types that both invoice formats share.
using System.Xml;
using System.Xml.Linq;
using FatturaElettronica.Core;

namespace FatturaElettronica
{
    /// <summary>
    /// The root element FatturaElettronica: only it is in the format's namespace, its children are
    /// unqualified.
    /// </summary>
    public abstract class FatturaBase : BaseClassSerializable
    {
        protected string versione;

        protected abstract XNamespace Namespace { get; }

        public void WriteXml(XmlWriter writer)
        {
            var root = ToXElement(Namespace + "FatturaElettronica") ?? new XElement(Namespace + "FatturaElettronica");
            root.Add(new XAttribute("versione", versione ?? ""), new XAttribute(XNamespace.Xmlns + "p", Namespace));
            root.WriteTo(writer);
        }

        public void ReadXml(XmlReader reader)
        {
            var root = XElement.Load(reader);
            versione = (string)root.Attribute("versione");
            FromXElement(root);
        }
    }
}

namespace FatturaElettronica.Defaults
{
    public enum Instance
    {
        Privati,
        PubblicaAmministrazione
    }

    public static class FormatoTrasmissione
    {
        public const string Privati = "FPR12";
        public const string PubblicaAmministrazione = "FPA12";
        public const string Semplificata = "FSM10";
    }
}

namespace FatturaElettronica.Common
{
    public class IdFiscaleIVA : BaseClassSerializable
    {
        public string IdPaese { get; set; }
        public string IdCodice { get; set; }
    }

    /// <summary>
    /// The library's DatiTrasmissione also has ContattiTrasmittente between CodiceDestinatario and
    /// PECDestinatario. This stub has no such element.
    /// </summary>
    public class DatiTrasmissione : BaseClassSerializable
    {
        public IdFiscaleIVA IdTrasmittente { get; set; }
        public string ProgressivoInvio { get; set; }
        public string FormatoTrasmissione { get; set; }
        public string CodiceDestinatario { get; set; }
        public string PECDestinatario { get; set; }
    }

    public class Allegati : BaseClassSerializable
    {
        public string NomeAttachment { get; set; }
        public string AlgoritmoCompressione { get; set; }
        public string FormatoAttachment { get; set; }
        public string DescrizioneAttachment { get; set; }
        public byte[] Attachment { get; set; }
    }
}
