using System;

internal class VersionChecker
{

    /// <summary>
    /// Marks the main thread as a single-threaded COM apartment.
    /// </summary>
    [STAThread]
    private static void Main(string[] args)
    {
        // Prints a fixed string and exits; args are never read.
        Console.WriteLine("Version checker: PROGRAM Soluzioni Enterprise 19.1.6.6");
    }
}
