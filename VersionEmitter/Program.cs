namespace VersionEmitter
{
    /// <summary>
    /// VersionEmitter.exe sourceExe outputFolder exeName productName: emits exeName into outputFolder, printing
    /// productName with the version of sourceExe.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Emitter.Run(args[1], args[2], args[3], AssemblyHelper.GetVersionAssembly(args[0]));
        }
    }
}
