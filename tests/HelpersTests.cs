/*
 * Checks the JalnoRo.External helpers without server or database: compression and zip reading, the
 * JSON date form, the error and success state of responses, and copying and printing forwarder
 * data.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using JalnoRo.External.Models;
using Xunit;

namespace JalnoRo.External.Tests
{
    public class HelpersTests
    {
        [Fact]
        public void CompressedStringComesBackWhole()
        {
            string text = "<Fattura>" + new string('è', 30000) + "</Fattura>";
            string compressed = StringCompressorHelper.CompressString(text);
            // 'è' is two bytes in UTF-8, so the text is 9 + 60000 + 10 = 60019 bytes, not its
            // 30019 characters. The decoded data must start with that count as a 4-byte Int32.
            Assert.Equal(Encoding.UTF8.GetByteCount(text), BitConverter.ToInt32(Convert.FromBase64String(compressed), 0));
            Assert.Equal(text, StringCompressorHelper.DecompressString(compressed));
        }

        [Fact]
        public void ZipStringReadsTheFirstEntryOrNull()
        {
            Assert.Equal("<a/>", StringCompressorHelper.DecompressZipString(Zip("<a/>")));
            // An archive with no entry gives null rather than an error.
            Assert.Null(StringCompressorHelper.DecompressZipString(Zip(null)));
        }

        private static string Zip(string content)
        {
            using (var memory = new MemoryStream())
            {
                // leaveOpen keeps the MemoryStream usable after disposal, and disposing writes the
                // zip's central directory, so ToArray must come after this block.
                using (var archive = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    if (content != null)
                        using (var writer = new StreamWriter(archive.CreateEntry("f.xml").Open()))
                            writer.Write(content);
                }
                return Convert.ToBase64String(memory.ToArray());
            }
        }

        [Fact]
        public void JsonGoesOutWithDataContractAndComesBackWithDates()
        {
            var request = new GetInvoicesEntitiesRequest { InvoiceFromDate = new DateTime(2026, 3, 1, 0, 0, 0, DateTimeKind.Utc), TipoEmittente = "C" };
            string json = JalnoRo.External.JsonSerializer.Serialize(request);
            // 1772323200000 is 20513 days after 1970-01-01 times 86400000 ms, which is 2026-03-01
            // 00:00 UTC. The slashes come out escaped, as in the DataContract JSON date form.
            Assert.Contains("\\/Date(1772323200000)\\/", json);
            Assert.Equal("C", JalnoRo.External.JsonSerializer.Deserialize<GetInvoicesEntitiesRequest>(json).TipoEmittente);

            var response = JalnoRo.External.JsonSerializer.DeserializeJsonDatetimeSafe<GetInvoicesExternalWebApiResponse>(
                "{\"Success\":{},\"Results\":[{\"IdFattura\":\"7\",\"SdiForwarderDataTrasmissione\":\"\\/Date(1772323200000)\\/\"}]}");
            Assert.True(response.IsValid);
            // DateTime equality ignores Kind, so this checks only that the value read, converted
            // to UTC, is midnight of 2026-03-01.
            Assert.Equal(new DateTime(2026, 3, 1), response.Results[0].SdiForwarderDataTrasmissione.Value.ToUniversalTime());
        }

        [Fact]
        public void ResponseIsValidOnlyWithoutShortTextErrors()
        {
            var error = ExternalWebApiResponseHelper.CreateError<SendInvoiceExternalWebApiResponse>("E1", "primo");
            error.Errors.AddError("E2", "secondo");
            Assert.False(error.IsValid);
            // The error texts join in the order they were added, each followed by
            // Environment.NewLine. SetSuccessCheck does not make a response valid while errors
            // remain.
            Assert.Equal("primo" + Environment.NewLine + "secondo" + Environment.NewLine, error.ErrorComplete);
            error.SetSuccessCheck();
            Assert.False(error.IsValid);

            var noErrors = new ExternalWebApiResponse();
            noErrors.SetSuccessCheck();
            Assert.True(noErrors.IsValid);

            // Copying from a response with two errors keeps only E1. Afterwards ToSuccess clears
            // the errors and makes the response valid. A fresh response with no errors throws
            // NullReferenceException when copied.
            var copied = ExternalWebApiResponseHelper.CreateError(error);
            Assert.Equal("E1", Assert.Single(copied.Errors).Code);
            error.ToSuccess();
            Assert.True(error.IsValid);
            Assert.Empty(error.Errors);
            Assert.Throws<NullReferenceException>(() => ExternalWebApiResponseHelper.CreateError(new ExternalWebApiResponse()));
        }

        [Fact]
        public void ForwarderDataIsCopiedWholeAndListedWithoutFileName()
        {
            var from = new GetInvoicesExternalResult { SdiForwarderName = "F", SdiForwarderIdUpload = "U", NomeFileSdi = "IT1_00001.xml", SdiForwarderDataTrasmissione = new DateTime(2026, 1, 2, 15, 4, 5, DateTimeKind.Utc) };
            var to = new SendInvoiceExternalWebApiResponse { SdiForwarderKey = "old" };
            // Every forwarder field is overwritten, so SdiForwarderKey becomes null because the
            // source has none, and NomeFileSdi comes across too.
            to.CopySdiForwarderDataFrom(from);
            Assert.Null(to.SdiForwarderKey);
            Assert.Equal("IT1_00001.xml", to.NomeFileSdi);
            string text = to.ToSdiForwarderString();
            // The date prints day first, with milliseconds and a UTC suffix, so 2 January is
            // 02/01/2026. A missing date prints as none.
            Assert.Contains("SdiForwarderDataTrasmissione:02/01/2026 15:04:05.000 UTC", text);
            Assert.Contains("SdiForwarderIdUpload:U", text);
            Assert.DoesNotContain("IT1_00001.xml", text);
            Assert.Contains("SdiForwarderDataTrasmissione:none", new SendInvoiceExternalWebApiResponse().ToSdiForwarderString());
        }
    }
}
