/*
 * Runs built console programs under mono and checks the one trimmed line each prints to standard
 * output. The first test checks the checker's fixed text. The second has the emitter write
 * Checker.exe into a new temp folder, runs it, and expects the given product name followed by the
 * version read from VersionChecker.exe's assembly metadata.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests
{
    public class ProgramsTests
    {
        private static string Here(string file) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);

        internal static string RunMono(string exe, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Reading all output before waiting stops a full output pipe from stalling the child
            // process.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output.Trim();
        }

        [Fact]
        public void VersionCheckerPrintsItsVersionLine()
        {
            Assert.Equal("Version checker: PROGRAM Soluzioni Enterprise 19.1.6.6", RunMono(Here("VersionChecker.exe"), ""));
        }

        [Fact]
        public void VersionEmitterEmitsAnExePrintingProductAndVersionOfTheGivenExe()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            RunMono(Here("VersionEmitter.exe"), $"\"{Here("VersionChecker.exe")}\" \"{folder}\" Checker.exe Prodotto");
            Version version = AssemblyName.GetAssemblyName(Here("VersionChecker.exe")).Version;
            Assert.Equal("Version checker: Prodotto " + version, RunMono(Path.Combine(folder, "Checker.exe"), ""));
        }
    }
}
