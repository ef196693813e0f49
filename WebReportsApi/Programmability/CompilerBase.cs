using System;
using System.CodeDom.Compiler;
using System.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Programmability
{
    /// <summary>
    /// Compiles the program code of custom functions, server events and programmable objects (C# or Visual Basic,
    /// through the framework's code providers) into a class with the code as a static method.
    /// </summary>
    public partial class CompilerBase
    {
        public CompilerResults Results { get; private set; }

        /// <param name="isClassDefinition">the code is a whole class (else the body of a method)</param>
        /// <param name="throwOnError">a compile error throws, with the compiler's messages</param>
        public static CompilerBase GetCompiler(PageInfo pageInfo, string language, string programCode, bool isClassDefinition,
            string[] references, string[] namespaces, bool throwOnError = true)
        {
            CodeLanguage lang;
            Enum.TryParse(language ?? "", true, out lang);
            if (lang == CodeLanguage.JavaScript)
                throw new WrUserMessage("JavaScript code is run by the client, not compiled here.");
            bool vb = lang == CodeLanguage.VisualBasic;
            string usings = string.Concat((namespaces ?? new string[0]).Concat(new[] { "System" }).Select(n => vb ? "Imports " + n + "\n" : "using " + n + ";\n"));
            string source = isClassDefinition ? usings + programCode
                : vb ? usings + "Public Class WrCode\nPublic Shared Function Run(ByVal args As Object()) As Object\n" + programCode + "\nEnd Function\nEnd Class"
                : usings + "public class WrCode { public static object Run(object[] args) {\n" + programCode + "\n} }";
            var parameters = new CompilerParameters { GenerateInMemory = true };
            parameters.ReferencedAssemblies.Add("System.dll");
            foreach (string r in references ?? new string[0])
                parameters.ReferencedAssemblies.Add(r.Trim());
            using (CodeDomProvider provider = CodeDomProvider.CreateProvider(vb ? "VisualBasic" : "CSharp"))
            {
                var compiler = new CompilerBase { Results = provider.CompileAssemblyFromSource(parameters, source) };
                if (throwOnError && compiler.Results.Errors.HasErrors)
                    throw new WrUserMessage(string.Join("\n", compiler.Results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => "Line " + e.Line + ": " + e.ErrorText)));
                return compiler;
            }
        }
    }
}
