using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using WebReports.AssemblyInterfaceShared;
using Xunit;

public class AssemblyInterfaceTests
{
    static string Compile(string dir, string name, string code, params string[] refs)
    {
        var p = new CompilerParameters(refs, Path.Combine(dir, name + ".dll"));
        var r = new CSharpCodeProvider().CompileAssemblyFromSource(p, code);
        Assert.False(r.Errors.HasErrors, string.Join("\n", r.Errors.Cast<CompilerError>()));
        return p.OutputAssembly;
    }

    // A host makes the worker in a new AppDomain and drives a user assembly kept in its own folder,
    // beside the library it uses (found by the worker's AssemblyResolve).
    [Fact]
    public void WorkerInOwnDomainListsAndInvokesUserMethods()
    {
        var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        var lib = Compile(dir, "UserLib", "public static class Lib { public static string Twice(string s) { return s + s; } }");
        var user = Compile(dir, "UserCode", "public class Calc { public int Add(int a, int b) { return a + b; } public static string Echo(string s) { return Lib.Twice(s); } }", lib);
        var domain = AppDomain.CreateDomain("user", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
        try
        {
            var w = (IAssemblyInterfaceWorker)domain.CreateInstanceAndUnwrap("WebReports.AssemblyInterface", "WebReports.AssemblyInterface.AssemblyInterfaceWorker");
            w.Initialize(user, false);
            Assert.Equal(new[] { "Add", "Echo" }, w.GetMethods("Calc").Select(m => m.Name).OrderBy(n => n));
            var add = w.GetMethod("Calc", "Add");
            Assert.Equal(typeof(int), add.ReturnType);
            Assert.Equal(new[] { "a", "b" }, add.Parameters.Select(p => p.Name));
            Assert.Equal(5, w.Invoke("Calc", "Add", new object[] { 2, 3 }));
            Assert.Equal("abab", w.Invoke("Calc", "Echo", new object[] { "ab" }));
            Assert.Null(w.GetMethod("Calc", "Nope"));
            Assert.Equal("Class not found: Nope", Assert.Throws<Exception>(() => w.Invoke("Nope", "Add", null)).Message);
            Assert.Equal("Assembly method does not exist: Calc.Nope", Assert.Throws<Exception>(() => w.Invoke("Calc", "Nope", null)).Message);
            Assert.DoesNotContain(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == "UserCode");
        }
        finally
        {
            AppDomain.Unload(domain);
            Directory.Delete(dir, true);
        }
    }
}
