using System;
using System.IO;

namespace Tests
{
    /// <summary>
    /// Runs a call in a second AppDomain with its own configuration and, when given, its own time zone,
    /// since both are read once per domain; the call leaves its answer with SetData("answer", ...).
    /// </summary>
    public static class Domains
    {
        public static object Run(string configuration, CrossAppDomainDelegate call, string timeZone = null)
        {
            string config = Path.GetTempFileName();
            File.WriteAllText(config, "<configuration>" + configuration + "</configuration>");
            // This domain reads its zone now, so that tests running beside this one keep it while TZ is changed.
            _ = TimeZoneInfo.Local;
            string oldTimeZone = Environment.GetEnvironmentVariable("TZ");
            if (timeZone != null)
                Environment.SetEnvironmentVariable("TZ", timeZone);
            var domain = AppDomain.CreateDomain("second", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                domain.DoCallBack(call);
                return domain.GetData("answer");
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", oldTimeZone);
                AppDomain.Unload(domain);
            }
        }

        public static string ApiSettings(string baseUrl) =>
            $"<appSettings><add key=\"JalnoRoApiBaseUrl\" value=\"{baseUrl}\" /></appSettings>";
    }
}
