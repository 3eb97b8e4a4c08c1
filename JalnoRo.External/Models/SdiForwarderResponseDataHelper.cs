/*
 * Lets two result types share their six forwarder properties through one interface, with extension
 * methods that copy them between objects and print them as text.
 */
using System;
using System.Linq;
using System.Text;

namespace JalnoRo.External.Models
{
    public interface ISdiForwarderResponseData
    {
        string SdiForwarderName { get; set; }
        string SdiForwarderIdFattura { get; set; }
        string SdiForwarderIdUpload { get; set; }
        DateTime? SdiForwarderDataTrasmissione { get; set; }
        string SdiForwarderKey { get; set; }
        string NomeFileSdi { get; set; }
    }
    public static class SdiForwarderResponseDataHelper
    {
        /// <summary>
        /// Overwrites all six properties of to, including nulls taken from from, so an empty source
        /// field clears the target. A null argument throws on first access.
        /// </summary>
        public static void CopySdiForwarderDataFrom(this ISdiForwarderResponseData to, ISdiForwarderResponseData from)
        {
            to.SdiForwarderName = from.SdiForwarderName;
            to.SdiForwarderDataTrasmissione = from.SdiForwarderDataTrasmissione;
            to.SdiForwarderIdFattura = from.SdiForwarderIdFattura;
            to.SdiForwarderIdUpload = from.SdiForwarderIdUpload;
            to.SdiForwarderKey = from.SdiForwarderKey;
            to.NomeFileSdi = from.NomeFileSdi;
        }

        /// <summary>
        /// Writes five name:value lines, each ended by AppendLine's newline; NomeFileSdi is not
        /// printed and a missing date shows as "none". ToUniversalTime treats a date of Kind
        /// Unspecified as local time and leaves a Kind Utc value unchanged.
        /// </summary>
        public static string ToSdiForwarderString(this ISdiForwarderResponseData data)
        {
            StringBuilder sbData = new StringBuilder();
            sbData.AppendLine($"SdiForwarderName:{data.SdiForwarderName}");
            // The value is converted to UTC before it is printed with the 24-hour "HH" and the
            // literal "UTC".
            sbData.AppendLine($"SdiForwarderDataTrasmissione:{(data.SdiForwarderDataTrasmissione.HasValue ? data.SdiForwarderDataTrasmissione.Value.ToUniversalTime().ToString("dd/MM/yyyy HH:mm:ss.fff UTC", System.Globalization.CultureInfo.InvariantCulture) : "none")}");
            sbData.AppendLine($"SdiForwarderIdFattura:{data.SdiForwarderIdFattura}");
            sbData.AppendLine($"SdiForwarderIdUpload:{data.SdiForwarderIdUpload}");
            sbData.AppendLine($"SdiForwarderKey:{data.SdiForwarderKey}");

            return sbData.ToString();
        }
    }
}
