using System;
using System.Reflection;
using System.Reflection.Emit;

namespace VersionEmitter
{
    /// <summary>
    /// Builds a console executable whose Main prints the product name and version, then saves it
    /// under the given file name.
    /// </summary>
    public class Emitter
    {
        private readonly string _toEmit;
        private readonly string _pathExe;
        private readonly string _exeName;
        private readonly string _myName;
        private readonly Version _myVersion;
        private AssemblyName _assemblyName;
        private AssemblyBuilder _assemblyBuilder;
        private ModuleBuilder _moduleBuilder;
        private TypeBuilder _typeBuilder;
        private MethodBuilder _methodBuilder;

        public static void Run(string pathExe, string exeName, string myName, string myVersion)
        {
            Emitter emitter = new Emitter(pathExe, exeName, myName, myVersion);
            emitter.Emit();
        }

        protected Emitter(string pathExe, string exeName, string myName, string myVersion)
        {
            // With myName "Tool" and myVersion "1.2", the emitted program prints "Version checker:
            // Tool 1.2".
            _toEmit = "Version checker: " + myName + " " + myVersion;
            _exeName = exeName;
            _myName = myName;
            _pathExe = pathExe;
            _myVersion = new Version(myVersion);
        }

        public void Emit()
        {
            _assemblyName = new AssemblyName();
            _assemblyName.Name = _myName;
            _assemblyName.Version = _myVersion;

            // Save access only, so the generated assembly is written to disk and not executed in
            // this process.
            _assemblyBuilder = CreateAssemblyBuilder(_assemblyName, AssemblyBuilderAccess.Save);
            _moduleBuilder = CreateModuleBuilder(_assemblyBuilder);

            _typeBuilder = CreateTypeBuilder(_moduleBuilder);
            _methodBuilder = CreateMethodBuilder(_typeBuilder);
            _methodBuilder.SetCustomAttribute(CreateAttributeBuilder());
            // The entry point must be set before Save, or the file is written without an entry
            // method.
            _assemblyBuilder.SetEntryPoint(_methodBuilder);

            EmitCode(_methodBuilder, _toEmit);

            // The type must be completed before saving; an incomplete type cannot be written out.
            _typeBuilder.CreateType();
            _assemblyBuilder.Save(_exeName);
        }

        private AssemblyBuilder CreateAssemblyBuilder(AssemblyName aName, AssemblyBuilderAccess access)
        {
            return AppDomain.CurrentDomain.DefineDynamicAssembly(
                aName, access, _pathExe);
        }

        private ModuleBuilder CreateModuleBuilder(AssemblyBuilder builder)
        {
            // The module file name matches the assembly file name, so both are saved as one
            // single-file executable.
            return builder.DefineDynamicModule("Class1.mod", _exeName, false);
        }

        private TypeBuilder CreateTypeBuilder(ModuleBuilder builder)
        {
            return builder.DefineType("Class1");
        }

        private MethodBuilder CreateMethodBuilder(TypeBuilder builder)
        {
            // Private is allowed here because the runtime calls the entry point regardless of its
            // visibility.
            return builder.DefineMethod("Main",
                MethodAttributes.Private | MethodAttributes.Static | MethodAttributes.HideBySig
                , CallingConventions.Standard, typeof(void), new Type[] { typeof(string[]) });
        }

        /// <summary>
        /// Add [STAThreadAttribute()] to Main, required in .exe files
        /// </summary>
        private CustomAttributeBuilder CreateAttributeBuilder()
        {
            Type attrib = typeof(STAThreadAttribute);
            return new CustomAttributeBuilder(attrib.GetConstructor(new Type[] { }),
                new object[] { });
        }

        private void EmitCode(MethodBuilder builder, string text)
        {
            ILGenerator ilgen = builder.GetILGenerator();

            // We want to call: Console.WriteLine(text)
            // So we 'load' this string onto the stack
            ilgen.Emit(OpCodes.Ldstr, text);
            // Note that we don't have to do anything special with the 'arguments'
            // parameter of Main here (it would be placed in argument 0) - unless
            // you want to do something with it.

            // We need to find a reference to the method that
            // we're going to call. This is done through
            // typeof(Console).GetMethod
            MethodInfo write_meth = typeof(Console).GetMethod("WriteLine",
                BindingFlags.Public | BindingFlags.Static, null,
                new Type[] { typeof(string) }, null);

            // Now we 'emit' the call to the method.
            ilgen.Emit(OpCodes.Call, write_meth);

            // Now that we're finishd, we 'emit' the 'ret' (return)
            // instruction. In this case, our method doesn't
            // actually return anything, so this ends the method,
            // and gets us back to where we started.
            ilgen.Emit(OpCodes.Ret);
        }
    }
}
