// Stand-in for the EU VIES checkVat SOAP 1.1 service: answers from a register file, read anew at
// every request (lines country|number|name|address); a number not in it is not valid.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace StandIn
{
    /// <summary>
    /// Answers checkVat from the register file instead of from member-state registers. A country
    /// and number pair that is missing from the file gets valid false, with name and address "---".
    /// </summary>
    public class Vies
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Types = "urn:ec.europa.eu:taxud:vies:services:checkVat:types";
        private readonly string registerFile;

        public Vies(string registerFile)
        {
            this.registerFile = registerFile;
        }

        public string Answer(string soapRequest)
        {
            var checkVat = XDocument.Parse(soapRequest).Descendants(Types + "checkVat").Single();
            string countryCode = (string)checkVat.Element(Types + "countryCode");
            string vatNumber = (string)checkVat.Element(Types + "vatNumber");
            var entry = File.ReadAllLines(registerFile)
                .Where(line => !line.StartsWith("#"))
                .Select(line => line.Split('|'))
                .FirstOrDefault(fields => fields.Length >= 4 && fields[0] == countryCode && fields[1] == vatNumber);
            var response = new XElement(Types + "checkVatResponse",
                new XAttribute(XNamespace.Xmlns + "ns2", Types),
                new XElement(Types + "countryCode", countryCode),
                new XElement(Types + "vatNumber", vatNumber),
                new XElement(Types + "requestDate", DateTime.Today.ToString("yyyy-MM-dd") + "Z"),
                new XElement(Types + "valid", entry != null ? "true" : "false"),
                new XElement(Types + "name", entry != null ? entry[2] : "---"),
                new XElement(Types + "address", entry != null ? entry[3] : "---"));
            return new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "env", Soap),
                new XElement(Soap + "Body", response)).ToString(SaveOptions.DisableFormatting);
        }
    }
}
