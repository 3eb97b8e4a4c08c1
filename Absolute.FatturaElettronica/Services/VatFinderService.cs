/*
 * Checks a VAT number against the EU VIES SOAP service. CheckVat splits one combined string into a
 * country code and a number, wraps them in an unwrapped message contract, and calls
 * IVatFinderServiceExternal through WcfInvokerVatFinder. For each call, the invoker builds a fresh
 * binding, channel factory and channel and closes them afterwards. Empty or short input, or a
 * reply with no body, yields an empty VatFinderResponse whose Valid is false and whose text fields
 * are null. Transport and fault exceptions pass through to the caller.
 */
using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace Absolute.FatturaElettronica.Services
{
    public class VatFinderService : IVatFinderService
    {
        private const string wsUrl = "http://ec.europa.eu/taxation_customs/vies/services/checkVatService";
        public VatFinderResponse CheckVat(string vatCountryAndNumber)
        {
            var ret = new VatFinderResponseMessage();
            // Input of two characters or fewer, such as "IT", gets an empty response without any
            // service call.
            if (string.IsNullOrEmpty(vatCountryAndNumber) || vatCountryAndNumber.Length <= 2)
            {
                return new VatFinderResponse();
            }
            // Two leading digits mean no country was given, so IT is assumed: "01234567890"
            // becomes "IT01234567890", which splits into CountryCode "IT" and VatNumber
            // "01234567890". Otherwise the first two characters are taken as the country exactly
            // as given, with no trimming or case change.
            if (Char.IsDigit(vatCountryAndNumber[0]) && Char.IsDigit(vatCountryAndNumber[1]))
            {
                vatCountryAndNumber = "IT" + vatCountryAndNumber;
            }
            var request = new VatFinderRequest
            {
                CountryCode = vatCountryAndNumber.Substring(0, 2),
                VatNumber = vatCountryAndNumber.Substring(2)
            };

            var requestMessage = new VatFinderMessageRequest { Request = request };
            // The VatFinderServiceUrl app setting points the call elsewhere; without it the VIES address is used.
            string serviceUrl = ConfigurationManager.AppSettings["VatFinderServiceUrl"];
            if (string.IsNullOrEmpty(serviceUrl))
                serviceUrl = wsUrl;
            WcfInvokerVatFinder<IVatFinderServiceExternal>.Invoke(
                 serviceUrl,
                 external => { ret = external.CheckVat(requestMessage); });
            // ret starts as an empty message and is replaced by the service reply. A null reply
            // and a reply without its body element both fall back to an empty response.
            if (ret == null || ret.Response == null)
            {
                return new VatFinderResponse();
            }
            return ret.Response;

        }
    }


    /// <summary>
    /// IsWrapped false puts Request straight into the SOAP body as the checkVat element in the VIES
    /// types namespace, with no extra wrapper element around it.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class VatFinderMessageRequest
    {
        [MessageBodyMember(Namespace = "urn:ec.europa.eu:taxud:vies:services:checkVat:types", Name = "checkVat")]
        [XmlElement(Namespace = "urn:ec.europa.eu:taxud:vies:services:checkVat:types")]
        public VatFinderRequest Request { get; set; }
    }

    public class VatFinderRequest
    {
        [XmlElement("countryCode")]
        public string CountryCode { get; set; }

        [XmlElement("vatNumber")]
        public string VatNumber { get; set; }
    }

    [MessageContract(IsWrapped = false)]
    public class VatFinderResponseMessage
    {
        /// <summary>
        /// The reply is read from the checkVatResponse element in that same namespace.
        /// </summary>
        [MessageBodyMember(Name = "checkVatResponse", Namespace = "urn:ec.europa.eu:taxud:vies:services:checkVat:types")]
        [XmlElement(Namespace = "urn:ec.europa.eu:taxud:vies:services:checkVat:types")]
        public VatFinderResponse Response { get; set; }
    }

    public class VatFinderResponse
    {
        [XmlElement("name")]
        public string Name { get; set; }
        [XmlElement("address")]
        public string Address { get; set; }
        [XmlElement("countryCode")]
        public string CountryCode { get; set; }
        [XmlElement("vatNumber")]
        public string VatNumber { get; set; }
        /// <summary>
        /// Valid is a non-nullable bool, so every empty fallback response reports false.
        /// </summary>
        [XmlElement("valid")]
        public bool Valid { get; set; }
    }


    internal static class WcfInvokerVatFinder<TInterface>
           where TInterface : class
    {
        public static void Invoke(string serviceUrl, Action<TInterface> execute, int timeOutMinutes = 10, int timeOutSeconds = 0)
        {
            // All four timeouts come from timeOutMinutes and timeOutSeconds, 10 minutes by
            // default; passing 0 and 30 would give 30 seconds. Message size and reader quotas are
            // raised to int.MaxValue, and MaxDepth is set to 128.
            var binding = new CustomBinding(new BasicHttpBinding
            {
                ReceiveTimeout = new TimeSpan(0, 0, timeOutMinutes, timeOutSeconds),
                SendTimeout = new TimeSpan(0, 0, timeOutMinutes, timeOutSeconds),
                OpenTimeout = new TimeSpan(0, 0, timeOutMinutes, timeOutSeconds),
                CloseTimeout = new TimeSpan(0, 0, timeOutMinutes, timeOutSeconds),
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferPoolSize = int.MaxValue,
                ReaderQuotas =
                    {
                        MaxDepth = 128,
                        MaxStringContentLength = int.MaxValue,
                        MaxArrayLength = int.MaxValue,
                        MaxBytesPerRead = int.MaxValue,
                        MaxNameTableCharCount = int.MaxValue,
                    },
            });

            // With keep-alive off, the HTTP connection is not kept open for reuse after the call.
            binding.Elements.Find<HttpTransportBindingElement>().KeepAliveEnabled = false;

            var myEndpoint = new EndpointAddress(serviceUrl);

            // A new factory and channel are made on every call, so nothing is cached between
            // lookups.
            var myChannelFactory = new ChannelFactory<TInterface>(binding, myEndpoint);

            TInterface client = myChannelFactory.CreateChannel();

            // If the action throws, the channel and the factory are aborted and the exception
            // passes on; the Close calls below are then skipped.
            try
            {
                execute(client);
            }
            catch
            {
                ((ICommunicationObject)client).Abort();
                myChannelFactory.Abort();
                throw;
            }

            ((ICommunicationObject)client).Close();
            // On success, the channel is closed before its factory.
            myChannelFactory.Close();
        }


    }
}
