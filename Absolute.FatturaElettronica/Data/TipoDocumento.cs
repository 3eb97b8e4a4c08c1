namespace Absolute.FatturaElettronica.Data
{
    /// <summary>
    /// Document type code for a credit note.
    /// </summary>
    public class TipoDocumentoData
    {
        public const string NotaDiCredito = "TD04";
    }

    /// <summary>
    /// Codes stored in FatturaDocumentoCollegatoView.TipoDocumentoCollegatoId to say which kind of
    /// document is linked.
    /// </summary>
    public class TipiDocumentoCollegatoData
    {
        /// <summary>
        /// Descrizione breve : Convenzione
        ///Descrizione estesa: Convenzione
        /// </summary>
        public const string Convenzione = "COV";

        /// <summary>
        /// Descrizione breve : Contratto
        ///Descrizione estesa: Contratto
        /// </summary>
        public const string Contratto = "CON";

        /// <summary>
        /// Descrizione breve : Documento Di Trasporto
        ///Descrizione estesa: Documento Di Trasporto
        /// </summary>
        public const string DDT = "DDT";

        /// <summary>
        /// Descrizione breve : Fattura collegata
        ///Descrizione estesa: Fattura collegata
        /// </summary>
        public const string FatturaCollegata = "FAC";

        /// <summary>
        /// Descrizione breve : Ordine di acquisto
        ///Descrizione estesa: Ordine di acquisto
        /// </summary>
        public const string OrdineAcquisto = "ORD";

        /// <summary>
        /// Descrizione breve : Numero riferimento amministrazione
        ///Descrizione estesa: Numero riferimento amministrazione
        /// </summary>
        public const string Ricezione = "RIC";

        /// <summary>
        /// Descrizione breve : Stato avanzamento
        ///Descrizione estesa: Stato avanzamento
        /// </summary>
        public const string SAL = "SAL";
    }


}
