/*
 * Loads an executable's bytes as an assembly and reads its version, falling back to the running
 * assembly whenever loading fails.
 */
using System;
using System.IO;
using System.Reflection;

namespace VersionEmitter
{
    /// <summary>
    /// Helper class for assembly functions.
    /// </summary>
    public static class AssemblyHelper
    {
        public static Assembly ReadAssembly(string fileExe)
        {
            try
            {
                byte[] bytes = File.ReadAllBytes(fileExe);
                return Assembly.Load(bytes);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // Any read or load failure is printed, then replaced by the executing assembly, so
                // callers get this program's version instead of an exception.
                return Assembly.GetExecutingAssembly();
            }
        }

        /// <summary>
        /// Версия сборки.
        /// </summary>
        public static string GetVersionAssembly(string fileExe)
        {
            Assembly assembly = ReadAssembly(fileExe);
            return assembly.GetName().Version.ToString();
        }
    }
}
