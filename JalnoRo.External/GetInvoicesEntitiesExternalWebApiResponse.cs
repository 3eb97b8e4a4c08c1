/*
 * Result shapes for invoice-entity queries. Each GetInvoicesEntitiesResult carries header fields,
 * decimal totals and two lists of nested models, and GetInvoicesEntitiesExternalWebApiResponse
 * returns a list of those results. Every type here is a property bag with no computation, so
 * nothing here checks the totals against the rows or the CastellettiIva entries.
 */
using JalnoRo.External.Models;
using System;
using System.Collections.Generic;

namespace JalnoRo.External
{
    public class GetInvoicesEntitiesResult
    {
        /// <summary>
        /// Nested row type, with one instance per entry in Righe. It holds both the IdNatura and
        /// Natura strings plus decimal amounts.
        /// </summary>
        public class GetInvoicesEntitiesRowModel
        {
            public string Descrizione { get; set; }
            public string Codice { get; set; }
            public decimal Quantita { get; set; }
            public string Natura { get; set; }
            public decimal PrezzoImponibile { get; set; }
            public decimal Sconto { get; set; }
            public decimal AliquotaIva { get; set; }
            public decimal PrezzoTotale { get; set; }
            public bool ArtNonImponibile { get; set; }
            public string IdNatura { get; set; }

        }

        /// <summary>
        /// Nested type stored in CastellettiIva. Like the row type, it pairs AliquotaIva with an
        /// IdNatura string.
        /// </summary>
        public class GetInvoicesEntitiesCastellettoModel
        {

            public string RifNormativo { get; set; }
            public decimal AliquotaIva { get; set; }
            public decimal Imponibile { get; set; }
            public decimal Imposta { get; set; }
            public string IdNatura { get; set; }

        }

        /// <summary>
        /// A non-nullable DateTime, so a result whose Data was never set reports DateTime.MinValue
        /// instead of null.
        /// </summary>
        public DateTime Data { get; set; }
        public string Numero { get; set; }
        public string ClienteFornitore { get; set; }

        /// <summary>
        /// Every total is a decimal with a default of zero, so a missing amount cannot be told
        /// apart from a real zero.
        /// </summary>
        public decimal TotaleImponibile { get; set; }
        public decimal TotaleSconto { get; set; }
        public decimal TotaleImposta { get; set; }
        public decimal TotaleRitenuta { get; set; }
        public decimal TotaleFattura { get; set; }
        public decimal RivalsaImporto { get; set; }
        public decimal CassaImporto { get; set; }
        public decimal CassaImponibile { get; set; }
        public decimal EnasarcoImporto { get; set; }
        public decimal EnasarcoImponibile { get; set; }
        public decimal TotaleNetto { get; set; }
        public decimal TotaleNonImponibile { get; set; }


        public List<GetInvoicesEntitiesRowModel> Righe { get; set; }
        public List<GetInvoicesEntitiesCastellettoModel> CastellettiIva { get; set; }

        /// <summary>
        /// Both lists start empty rather than null, so a result with no rows can be iterated
        /// directly.
        /// </summary>
        public GetInvoicesEntitiesResult()
        {
            Righe = new List<GetInvoicesEntitiesRowModel>();
            CastellettiIva = new List<GetInvoicesEntitiesCastellettoModel>();
        }
    }


    public class GetInvoicesEntitiesExternalWebApiResponse : ExternalWebApiResponse
    {
        public List<GetInvoicesEntitiesResult> Results { get; set; }

        /// <summary>
        /// Results starts empty, so a response with no matches still exposes a usable list.
        /// </summary>
        public GetInvoicesEntitiesExternalWebApiResponse()
        {
            this.Results = new List<GetInvoicesEntitiesResult>();
        }
    }
}
