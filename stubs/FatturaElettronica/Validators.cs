// Stand-in for the FatturaElettronica library (no registry here serves it): the rules of the ordinary
// invoice that cover what Absolute.FatturaElettronica's generator fills.
using FatturaElettronica.Common;
using FatturaElettronica.Ordinaria;
using FatturaElettronica.Ordinaria.FatturaElettronicaBody;
using FluentValidation;

namespace FatturaElettronica.Validators
{
    public class FatturaOrdinariaValidator : AbstractValidator<FatturaOrdinaria>
    {
        public FatturaOrdinariaValidator()
        {
            RuleFor(x => x.FatturaElettronicaHeader.DatiTrasmissione).SetValidator(new DatiTrasmissioneValidator());
            RuleFor(x => x.FatturaElettronicaHeader.CedentePrestatore.DatiAnagrafici.IdFiscaleIVA.IdPaese).NotEmpty().WithErrorCode("00300");
            RuleFor(x => x.FatturaElettronicaHeader.CedentePrestatore.DatiAnagrafici.IdFiscaleIVA.IdCodice).NotEmpty().WithErrorCode("00300");
            RuleFor(x => x.FatturaElettronicaHeader.CedentePrestatore.DatiAnagrafici.Anagrafica.Denominazione).NotEmpty().WithErrorCode("00200");
            RuleFor(x => x.FatturaElettronicaHeader.CedentePrestatore.DatiAnagrafici.RegimeFiscale).NotEmpty().WithErrorCode("00200");
            RuleFor(x => x.FatturaElettronicaHeader.CedentePrestatore.Sede).SetValidator(new SedeValidator());
            RuleFor(x => x.FatturaElettronicaHeader.CessionarioCommittente.DatiAnagrafici)
                .Must(d => !string.IsNullOrEmpty(d.IdFiscaleIVA.IdCodice) || !string.IsNullOrEmpty(d.CodiceFiscale))
                .WithMessage("IdFiscaleIVA o CodiceFiscale del cessionario obbligatorio").WithErrorCode("00417");
            // This rule requires Denominazione because this stub's Anagrafica has no Nome or
            // Cognome. The library's Anagrafica has both and accepts a person named by them
            // instead.
            RuleFor(x => x.FatturaElettronicaHeader.CessionarioCommittente.DatiAnagrafici.Anagrafica.Denominazione).NotEmpty().WithErrorCode("00200");
            RuleFor(x => x.FatturaElettronicaHeader.CessionarioCommittente.Sede).SetValidator(new SedeValidator());
            RuleFor(x => x.FatturaElettronicaBody).NotEmpty().WithErrorCode("00200");
            RuleForEach(x => x.FatturaElettronicaBody).SetValidator(new FatturaElettronicaBodyValidator());
        }
    }

    public class DatiTrasmissioneValidator : AbstractValidator<DatiTrasmissione>
    {
        public DatiTrasmissioneValidator()
        {
            RuleFor(x => x.IdTrasmittente.IdPaese).NotEmpty().WithErrorCode("00200");
            RuleFor(x => x.IdTrasmittente.IdCodice).NotEmpty().WithErrorCode("00200");
            RuleFor(x => x.ProgressivoInvio).NotEmpty().WithErrorCode("00200");
            RuleFor(x => x.FormatoTrasmissione).Must(f => f == Defaults.FormatoTrasmissione.PubblicaAmministrazione || f == Defaults.FormatoTrasmissione.Privati)
                .WithMessage("FormatoTrasmissione deve essere FPA12 o FPR12").WithErrorCode("00428");
            RuleFor(x => x.CodiceDestinatario).Length(6).When(x => x.FormatoTrasmissione == Defaults.FormatoTrasmissione.PubblicaAmministrazione).WithErrorCode("00427");
            RuleFor(x => x.CodiceDestinatario).Length(7).When(x => x.FormatoTrasmissione == Defaults.FormatoTrasmissione.Privati).WithErrorCode("00427");
            RuleFor(x => x.CodiceDestinatario).NotEmpty().WithErrorCode("00427");
        }
    }

    public class SedeValidator : AbstractValidator<Sede>
    {
        public SedeValidator()
        {
            RuleFor(x => x.Indirizzo).NotEmpty().WithErrorCode("00200");
            RuleFor(x => x.CAP).NotEmpty().Matches("^[0-9]{5}$").WithErrorCode("00200");
            RuleFor(x => x.Comune).NotEmpty().WithErrorCode("00200");
            RuleFor(x => x.Nazione).NotEmpty().WithErrorCode("00200");
        }
    }

    public class FatturaElettronicaBodyValidator : AbstractValidator<FatturaElettronicaBody>
    {
        public FatturaElettronicaBodyValidator()
        {
            RuleFor(x => x.DatiGenerali.DatiGeneraliDocumento.TipoDocumento).NotEmpty().WithErrorCode("00200");
            RuleFor(x => x.DatiGenerali.DatiGeneraliDocumento.Divisa).NotEmpty().WithErrorCode("00200");
            RuleFor(x => x.DatiGenerali.DatiGeneraliDocumento.Numero).NotEmpty().WithErrorCode("00200");
            RuleFor(x => x.DatiBeniServizi.DettaglioLinee).NotEmpty().WithErrorCode("00200");
            RuleFor(x => x.DatiBeniServizi.DatiRiepilogo).NotEmpty().WithErrorCode("00200");
            RuleForEach(x => x.DatiBeniServizi.DettaglioLinee).ChildRules(linea =>
            {
                linea.RuleFor(l => l.Natura).NotEmpty().When(l => l.AliquotaIVA == 0).WithErrorCode("00400");
                linea.RuleFor(l => l.Natura).Empty().When(l => l.AliquotaIVA != 0).WithErrorCode("00401");
            });
            RuleForEach(x => x.DatiBeniServizi.DatiRiepilogo).ChildRules(riepilogo =>
            {
                riepilogo.RuleFor(r => r.Natura).NotEmpty().When(r => r.AliquotaIVA == 0).WithErrorCode("00429");
                riepilogo.RuleFor(r => r.Natura).Empty().When(r => r.AliquotaIVA != 0).WithErrorCode("00430");
            });
        }
    }
}
