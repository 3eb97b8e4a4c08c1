/*
 * Calls VatFinderService.CheckVat against the local servers, which the constructor starts through
 * Servers.Start; calls after the first start nothing new. The cases cover a number added to the
 * register, one not found, a number beginning with two digits that the service asks about as IT,
 * and an input too short to query.
 */
using System.IO;
using Xunit;

namespace Absolute.FatturaElettronica.Services.Tests
{
    public class VatFinderServiceTests
    {
        public VatFinderServiceTests()
        {
            global::Tests.Servers.Start();
        }

        [Fact]
        public void RegisteredNumberGivesNameAndAddress()
        {
            // The row joins country, number, name and address with pipes and is appended to the
            // shared register copy before the lookup.
            File.AppendAllText(global::Tests.Servers.RegisterFile, "FR|12345678901|SOCIETE NOUVELLE|1 RUE DE PARIS 75001 PARIS\n");
            var response = new VatFinderService().CheckVat("FR12345678901");
            Assert.True(response.Valid);
            Assert.Equal("SOCIETE NOUVELLE", response.Name);
            Assert.Equal("1 RUE DE PARIS 75001 PARIS", response.Address);
            Assert.Equal("FR", response.CountryCode);
        }

        [Fact]
        public void UnregisteredNumberIsNotValid()
        {
            Assert.False(new VatFinderService().CheckVat("IT99999999999").Valid);
        }

        [Fact]
        public void NumberStartingWithTwoDigitsIsAskedAsItalian()
        {
            var response = new VatFinderService().CheckVat("01234567897");
            Assert.True(response.Valid);
            Assert.Equal("IT", response.CountryCode);
            Assert.Equal("01234567897", response.VatNumber);
            Assert.Equal("ACME SRL", response.Name);
        }

        [Fact]
        public void TooShortValueIsAnsweredEmptyWithoutCall()
        {
            var response = new VatFinderService().CheckVat("IT");
            Assert.False(response.Valid);
            Assert.Null(response.CountryCode);
        }
    }
}
