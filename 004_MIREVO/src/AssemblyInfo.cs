using System.Reflection;

[assembly: AssemblyVersion("2.6.1.1362")]
