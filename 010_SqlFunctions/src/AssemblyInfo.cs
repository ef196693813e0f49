using System.Reflection;

[assembly: AssemblyVersion("20.0.0.0")]
