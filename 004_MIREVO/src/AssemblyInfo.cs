using System.Reflection;

[assembly: AssemblyVersion("2.6.1.1362")]

// The settings program reads the shared string table (GartaTec.Properties.GPStringResource).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("gpcnfg01")]
