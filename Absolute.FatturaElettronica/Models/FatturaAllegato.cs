/*
 * Carries one attachment as plain settable properties: name, description, format, compression
 * algorithm and the content as a byte array.
 */
namespace Absolute.FatturaElettronica.Models
{
    public class FatturaAllegato
    {
        public string NomeAttachment { get; set; }
        public string DescrizioneAttachment { get; set; }
        public string FormatoAttachment { get; set; }
        public string AlgoritmoCompressione { get; set; }
        public byte[] Attachment { get; set; }
    }
}
