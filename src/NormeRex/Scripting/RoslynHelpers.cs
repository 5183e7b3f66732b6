/*
 * Extracts parts of C# source text with the Roslyn parser and finds assemblies in the Windows
 * global assembly cache through fusion.dll. GetMethodText and GetUsingsDirectives each parse the
 * text on their own and turn any exception into an empty result. GetGacAssemblyPath reduces a file
 * path or display name to a simple name, then asks the native cache to fill a marshaled info
 * struct. IsGacAssembly wraps that lookup as a yes/no test.
 */
namespace NormeRex.Scripting
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Microsoft.CodeAnalysis.CSharp;
    using Syntax = Microsoft.CodeAnalysis.CSharp.Syntax;
    using MethodDeclarationSyntax = Microsoft.CodeAnalysis.CSharp.
                                    Syntax.MethodDeclarationSyntax;

    public static class RoslynHelpers
    {
        [
            DllImport(
                "fusion.dll",
                EntryPoint = "CreateAssemblyCache")
        ]
        private static extern int
        Discover(out IAssemblyCache cache, int nType);

        /// <summary>
        /// Returns the body text of the first method named methodName without its outer braces, or
        /// an empty string when the method, its block body or any parse step is missing.
        /// </summary>
        public static string
        GetMethodText(
            string classText,
            string methodName)
        {
            try
            {
                // Only the first block namespace and its first class are searched; First() throws
                // when either is absent, and the catch turns that into an empty string.
                var members =
                CSharpSyntaxTree
                .ParseText(classText)
                .GetRoot()
                .ChildNodes()
                .OfType<
                Syntax.NamespaceDeclarationSyntax>()
                .First()
                .Members
                .OfType<
                Syntax.ClassDeclarationSyntax>()
                .First()
                .Members
                .OfType<MethodDeclarationSyntax>();

                // The comparison is ordinal and case-sensitive, so among overloads the first
                // declared one wins.
                var methodDeclaration =
                    members.FirstOrDefault(
                        c => string.Equals(
                            c.Identifier.ToString(), methodName));

                // Expression-bodied methods have no Body and so also give an empty string.
                var methodBody =
                    methodDeclaration is null ?
                    default :
                    methodDeclaration.Body;

                if (ReferenceEquals(methodBody, null))
                {
                    return string.Empty;
                }

                var openBrace =
                    methodBody
                    .OpenBraceToken
                    .Text
                    .First();

                var closeBrace =
                    methodBody
                    .CloseBraceToken
                    .Text
                    .First();

                // The block's ToString leaves out its outer trivia, so the text starts at the
                // brace; for example "{ return 1; }" becomes " return 1; " with inner spaces kept.
                return
                methodBody
                .ToString()
                .TrimStart(openBrace)
                .TrimEnd(closeBrace);
            }
            catch
            {
                return string.Empty;
            }
        }

        public static System
        .Collections
        .Generic
        .IEnumerable<string>
        GetUsingsDirectives(string classText)
        {
            try
            {
                var using_root =
                CSharpSyntaxTree
                .ParseText(classText)
                .GetRoot() as Syntax.CompilationUnitSyntax;

                if (using_root is null ||
                    using_root.Usings.Count is 0)
                {
                    return Enumerable.Empty<string>();
                }

                // This keyword text is removed from every directive, so "using System.IO;" yields
                // " System.IO" with a leading space and no semicolon.
                var using_prefix = using_root
                                    .Usings
                                    .First()
                                    .UsingKeyword
                                    .Text;

                // Select is lazy, so these strings are built when the caller enumerates them,
                // outside the try block.
                return
                    using_root
                    .Usings
                    .Select(
                        u => u
                             .ToString()
                             .Replace(
                                 using_prefix, string.Empty)
                             .TrimEnd(';'));
            }
            catch
            {
                return Enumerable.Empty<string>();
            }
        }

        public static string
        GetGacAssemblyPath(string name)
        {
            if (ReferenceEquals(name, null))
            {
                throw new
                ArgumentNullException(
                    nameof(name));
            }

            // An existing file like "lib/Foo.Bar.dll" becomes "Foo.Bar"; a display name like "Foo,
            // Culture=neutral" keeps "Foo".
            if (File.Exists(name))
            {
                name =
                    Path.GetFileNameWithoutExtension(
                        name);
            }
            else if (name.Contains(','))
            {
                name =
                    name.Split(',').First();
            }

            // The native side may write up to BufferLength characters into this pre-filled buffer.
            var info = new AssemblyCacheInfo();

            info.BufferLength = 1024;

            info.PathBuffer =
                new string(
                    c: '\x0000',
                    count: info.BufferLength);

            IAssemblyCache ac;

            var res = Discover(out ac, 0);

            // Null comes back only when the cache was created and the query then failed.
            return
            res >= 0 &&
            ac.QueryAssemblyInfo(
                0, name, ref info) < 0 ?
            default :
            info.PathBuffer;
        }

        public static bool
        IsGacAssembly(string name)
        {
            var path = GetGacAssemblyPath(name);

            return
            !string.IsNullOrEmpty(path);
        }

        /// <summary>
        /// Member order fixes the COM vtable slots; ReservedSlot holds the first slot so
        /// QueryAssemblyInfo binds to the second.
        /// </summary>
        [
            ComImport,
            InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
            Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")
        ]
        private interface IAssemblyCache
        {
            void ReservedSlot();

            /// <summary>
            /// PreserveSig returns the HRESULT as an int instead of throwing, which the caller
            /// tests with &lt; 0.
            /// </summary>
            [PreserveSig]
            int
            QueryAssemblyInfo(
                int Type,
                [MarshalAs(UnmanagedType.LPWStr)]
                string Name,
                ref AssemblyCacheInfo pAssemblyInfo);
        }

        /// <summary>
        /// Sequential layout must match the native structure field by field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct AssemblyCacheInfo
        {
            public int Size;
            public int Flags;

            public long SizeInKB;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string PathBuffer;

            public int BufferLength;
        }
    }
}
