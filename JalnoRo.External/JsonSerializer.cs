/*
 * Converts objects to and from JSON with two different serializers. Serialize and Deserialize go
 * through DataContractJsonSerializer over a UTF-8 MemoryStream, while DeserializeJsonDatetimeSafe
 * uses JavaScriptSerializer. InvoiceHelper writes requests with the first and reads responses with
 * the second.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Json;
using System.IO;

namespace JalnoRo.External
{
    public static class JsonSerializer
    {
        #region public methods
        public static string Serialize<T>(T aObject) where T : new()
        {
            MemoryStream MS = new MemoryStream();
            DataContractJsonSerializer DCJS = new DataContractJsonSerializer(typeof(T));
            DCJS.WriteObject(MS, aObject);
            byte[] json = MS.ToArray();
            MS.Close();
            return Encoding.UTF8.GetString(json, 0, json.Length);
        }

        public static T Deserialize<T>(string aJSON) where T : new()
        {
            MemoryStream MS = new MemoryStream(Encoding.UTF8.GetBytes(aJSON));
            DataContractJsonSerializer DCJS = new DataContractJsonSerializer(typeof(T));
            T Data = (T)DCJS.ReadObject(MS);
            MS.Close();
            return Data;
        }

        public static T DeserializeJsonDatetimeSafe<T>(string aJSON) where T : new()
        {
            var JavaScriptSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            // Lifts JavaScriptSerializer's default length limit; without it, a long response such
            // as a list of invoice XML would throw.
            JavaScriptSerializer.MaxJsonLength = Int32.MaxValue;
            return JavaScriptSerializer.Deserialize<T>(aJSON);
        }
        #endregion
    }
}
