/*
 * Plain data holder pairing an Ok flag with a Descrizione text and a Value string.
 */
namespace JalnoRo.External
{
    public class DecompressStringResponse
    {
        public bool Ok { get; set; }
        public string Descrizione { get; set; }
        public string Value { get; set; }

    }
}
