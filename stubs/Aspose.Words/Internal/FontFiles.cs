// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp (the Aspose.Slides
// and Aspose.Cells stand-ins compile this file too).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace Aspose.Words.Internal
{
    /// <summary>
    /// Finds TrueType files for PDFsharp by family name among the fonts installed (the Windows
    /// fonts folder, /usr/share/fonts, ...). A family that is not installed falls back to a common
    /// sans-serif face, so text is always written; a missing bold or italic face is simulated.
    /// </summary>
    internal sealed class FontFiles : IFontResolver
    {
        private static readonly object Gate = new object();
        private static bool installed;

        private static readonly Dictionary<string, string[]> Aliases = new Dictionary<string, string[]>
        {
            { "timesnewroman", new[] { "times", "liberationserif", "dejavuserif" } },
            { "arial", new[] { "arial", "liberationsans", "dejavusans" } },
            { "couriernew", new[] { "cour", "liberationmono", "dejavusansmono" } },
            { "calibri", new[] { "calibri", "carlito", "liberationsans", "dejavusans" } },
            { "cambriamath", new[] { "cambria", "dejavuserif", "dejavusans" } },
        };

        private static readonly string[] Fallback = { "arial", "liberationsans", "dejavusans", "freesans" };

        private readonly List<string> files;

        private FontFiles()
        {
            this.files = FontFolders()
                .Where(Directory.Exists)
                .SelectMany(d => SafeFiles(d))
                .Where(f => f.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f.Length)
                .ToList();
        }

        /// <summary>Makes PDFsharp use this resolver, unless another one was set already.</summary>
        internal static void Install()
        {
            lock (Gate)
            {
                if (installed)
                    return;
                installed = true;
                if (GlobalFontSettings.FontResolver == null)
                    GlobalFontSettings.FontResolver = new FontFiles();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            var key = Normalize(familyName);
            var candidates = new List<string> { key };
            if (Aliases.TryGetValue(key, out var aliases))
                candidates.AddRange(aliases);
            candidates.AddRange(Fallback);
            foreach (var candidate in candidates)
            {
                var faces = this.files.Where(f => Normalize(Path.GetFileNameWithoutExtension(f)).StartsWith(candidate)).ToList();
                if (faces.Count == 0)
                    continue;
                var exact = faces.FirstOrDefault(f => StyleOf(f, candidate) == (bold, italic));
                if (exact != null)
                    return new FontResolverInfo(exact);
                var regular = faces.FirstOrDefault(f => StyleOf(f, candidate) == (false, false)) ?? faces[0];
                return new FontResolverInfo(regular, bold, italic);
            }

            if (this.files.Count == 0)
                throw new InvalidOperationException("No TrueType font is installed, so no PDF text can be written.");
            return new FontResolverInfo(this.files[0], bold, italic);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
        }

        /// <summary>The style a face file holds, or null for other variants (light, condensed, narrow, ...).</summary>
        private static (bool bold, bool italic)? StyleOf(string file, string family)
        {
            var rest = Normalize(Path.GetFileNameWithoutExtension(file)).Substring(family.Length);
            foreach (var variant in new[] { "light", "condensed", "narrow", "extra", "semi", "mono", "black", "thin", "medium" })
            {
                if (rest.Contains(variant))
                    return null;
            }

            var bold = rest.Contains("bold") || rest == "bd" || rest == "b" || rest == "bi" || rest == "z";
            var italic = rest.Contains("italic") || rest.Contains("oblique") || rest == "i" || rest == "bi" || rest == "z";
            if (!bold && !italic && rest.Length > 0 && rest != "regular" && rest != "book" && rest != "roman")
                return null;
            return (bold, italic);
        }

        private static string Normalize(string name)
        {
            return new string((name ?? string.Empty).ToLowerInvariant().Where(char.IsLetterOrDigit).ToArray());
        }

        private static IEnumerable<string> FontFolders()
        {
            var windows = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            if (!string.IsNullOrEmpty(windows))
                yield return windows;
            yield return "/usr/share/fonts";
            yield return "/usr/local/share/fonts";
            yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts");
            yield return "/Library/Fonts";
        }

        private static IEnumerable<string> SafeFiles(string folder)
        {
            try
            {
                return Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return Enumerable.Empty<string>();
            }
        }
    }
}
