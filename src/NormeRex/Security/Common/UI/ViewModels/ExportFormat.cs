namespace NormeRex.Security.Common.UI.ViewModels
{
    using NormeRex.Security.Common.Export;

    /// <summary>
    /// Represents export format.
    /// </summary>
    public class ExportFormat
    {
        private readonly ExportFormatType _type;
        private readonly string _description;
        private string _extension;
        private readonly string _fileDialogFormat;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportFormat"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="description">The description.</param>
        /// <param name="extension">The extension.</param>
        /// <param name="fileDialogFormat">File dialog format.</param>
        public ExportFormat(ExportFormatType type, string description, string extension, string fileDialogFormat)
        {
            _type = type;
            _description = description;
            // Extension is set through its property and stays writable afterwards, unlike the
            // other values, which are fixed by the constructor.
            this.Extension = extension;
            _fileDialogFormat = fileDialogFormat;
        }

        /// <summary>
        /// Gets the type of export format.
        /// </summary>
        public ExportFormatType Type
        {
            get
            {
                return this._type;
            }
        }

        /// <summary>
        /// Gets the description of export format.
        /// </summary>
        public string Description
        {
            get
            {
                return this._description;
            }
        }

        /// <summary>
        /// Gets or sets the extension of export format.
        /// </summary>
        public string Extension
        {
            get
            {
                return this._extension;
            }

            set
            {
                // The extension is used without a leading dot, for example "xml", and the export
                // dialog adds the dot when it builds the file name.
                this._extension = value;
            }
        }

        /// <summary>
        /// Gets the file dialog format.
        /// </summary>
        public string FileDialogFormat
        {
            // A SaveFileDialog filter in "label|pattern" form, for example "XML Files|*.xml".
            get
            {
                return this._fileDialogFormat;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The format combo box shows the description text because it calls ToString on each
            // item.
            return this.Description;
        }
    }
}
