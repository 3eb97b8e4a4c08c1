/*
 * Declares two contracts. One is a simple lookup that takes a single country-and-number string;
 * the other is a WCF SOAP contract whose checkVat operation uses XmlSerializer message types.
 */
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml.Serialization;

namespace Absolute.FatturaElettronica.Services
{
    public interface IVatFinderService
    {
        VatFinderResponse CheckVat(string vatCountryAndNumber);
    }

    [ServiceContract]
    [XmlSerializerFormat]
    public interface IVatFinderServiceExternal
    {
        [OperationContract(Name = "checkVat")]
        [XmlSerializerFormat]
        VatFinderResponseMessage CheckVat(VatFinderMessageRequest request);
    }
}
