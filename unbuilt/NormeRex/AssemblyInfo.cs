using System.Reflection;

[assembly: AssemblyVersion("10.4.140.983")]
