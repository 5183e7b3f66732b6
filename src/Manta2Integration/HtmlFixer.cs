using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing.Imaging;
using QuavaRia;
using System.IO;
namespace Manta2Integration
{
    /// <summary>
    /// Manta2.5 includes two technical faults with its HTML report generator, handled within this class:
    ///  -  Manta puts png files with an extension of .bmp (renamed to .png)
    ///  -  Manta can link to non-existent image files (reported as an error)
    /// No other HTML fixing is carried out at the moment
    /// </summary>
    public static class HtmlFixer
    {
        /// <summary>
        /// Rewrites the HTML file in place; on a missing image it throws part way through, after
        /// some images may already have been renamed.
        /// </summary>
        public static void FixManta25HtmlReport(string htmlFilePath)
        {
            if (!File.Exists(htmlFilePath))
            {
                throw new FileNotFoundException(htmlFilePath);
            }
            string filePathFolder = Path.GetDirectoryName(htmlFilePath);
            // Only matches names made of word characters, hyphens, whitespace and slashes, so a
            // name with a dot or other punctuation before the extension is left untouched.
            string imgSrcRegexPattern = @"img src=\""(\w|-|\s|_|/)*\.(bmp|png|tmp)\""";

            string contents = StringHelpers.LoadFromFile(htmlFilePath, System.Text.Encoding.Default);
            Regex regex = new Regex(imgSrcRegexPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            var regexMatches = regex.Matches(contents);
            // Distinct stops the same image from being renamed twice, which would fail because the
            // file is already gone.
            string[] matches =
                regexMatches
                    .Cast<Match>()
                    .Select(match => match.ToString())
                    .Distinct()
                    .ToArray();
            foreach (string imgSrcMatch in matches)
            {
                // eg imgSrcMatch = img src="AssayReportG10_new.bmp"
                string imgName = imgSrcMatch.Remove(0, "img src=\"".Length).TrimEnd('\"');
                string imgPath = Path.Combine(filePathFolder, imgName);
                string actualExtension = Path.GetExtension(imgPath);
                if (!File.Exists(imgPath))
                {
                    FileHelpers.CreateFileFromString(contents, htmlFilePath, System.Text.Encoding.Default);
                    throw new FileNotFoundException(string.Format("Reference img file {0} is not found at {1}", imgName, imgPath));
                }

                ImageFormat imageFormat = ImageHelpers.GetImageFormat(imgPath);
                if (imageFormat == ImageFormat.Png)
                {
                    if (actualExtension.ToLower() != ".png")
                    {
                        // Replaces every occurrence of the extension text within the name, e.g.
                        // "a.bmp.bmp" becomes "a.png.png", and the same string changes anywhere in
                        // the HTML.
                        contents = contents.Replace(imgName, imgName.Replace(actualExtension, ".png"));
                        // Throws if a file with the .png name already exists.
                        File.Copy(imgPath, imgPath.Replace(actualExtension, ".png"));
                        FileHelpers.ZapFile(imgPath);
                    }
                }
            }
            FileHelpers.CreateFileFromString(contents, htmlFilePath, System.Text.Encoding.Default);
        }
    }
}
