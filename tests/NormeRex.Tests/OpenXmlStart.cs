using System.Runtime.CompilerServices;
using DocumentFormat.OpenXml.Packaging;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace NormeRex.Tests
{
    // Mono's test host at times crashes (a native fault) in SpreadsheetDocument's static constructor when a test writes
    // the first workbook of the run: the Open XML packages' static constructors run as the test assembly loads, before
    // any test.
    internal static class OpenXmlStart
    {
        [ModuleInitializer]
        internal static void Run()
        {
            RuntimeHelpers.RunClassConstructor(typeof(SpreadsheetDocument).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(WordprocessingDocument).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(PresentationDocument).TypeHandle);
        }
    }
}
