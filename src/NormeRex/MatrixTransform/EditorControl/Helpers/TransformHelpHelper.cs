namespace NormeRex.MatrixTransform.EditorControl.Helpers
{
    using System.IO;
    using System.Reflection;
    using NormeRex.Data.Xml;
    using NormeRex.Data.MatrixTransform;

    /// <summary>
    /// Finds the HTML help page for a transform next to the assembly holding TransformsInformation.
    /// </summary>
    internal static class TransformHelpHelper
    {
        /// <summary>
        /// Initializes static members of the <see cref="TransformHelpHelper" /> class.
        /// </summary>
        static TransformHelpHelper()
        {
            // The folder is fixed once per process from that assembly's location on disk.
            Assembly transformAssembly = typeof(TransformsInformation).Assembly;
            FileInfo transformAssemblyFile = new FileInfo(transformAssembly.Location);
            string transformAssemblyDirectory = transformAssemblyFile.DirectoryName;
            HelpFolderLocation = Path.Combine(transformAssemblyDirectory, "PlugIns", "MatrixTransform", "Help");
        }

        /// <summary>
        /// Gets the help folder location.
        /// </summary>
        /// <value>
        /// The help folder location.
        /// </value>
        public static string HelpFolderLocation { get; }

        /// <summary>
        /// Gets the help path.
        /// </summary>
        /// <param name="transformName">Name of the transform.</param>
        /// <returns>Path</returns>
        public static string GetHelpPath(string transformName)
        {
            // Any extension on the transform name is replaced by .htm, so a name containing a dot
            // loses the part after it.
            string transformHelpFile = Path.Combine(Path.Combine(HelpFolderLocation, "Transforms"), Path.ChangeExtension(transformName, ".htm"));
            // Returns null when no help file exists so callers can disable help for that
            // transform.
            return !File.Exists(transformHelpFile) ? null : transformHelpFile;
        }
    }
}
