namespace AssayMigrations
{
    using NormeRex.Migration;

    /// <summary>
    /// Base for migrators of ".assay.xml" files. The file is loaded as an assay model, changed by
    /// the subclass, and written back to the same path.
    /// </summary>
    internal abstract class AssayFileMigrator : FileMigratorBase
    {
        #region Public Methods and Operators

        /// <summary>
        /// Perform migraton of the specified assay.
        /// </summary>
        /// <param name="assay">The assay.</param>
        protected abstract void MigrateAssay(NormeRex.Data.Xml.assay assay);
        
        /// <summary>
        /// Migrate file by provided file path.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public override void Migrate(string filePath)
        {
            // The whole file is deserialized before any change, so a file that fails to read
            // throws before anything is written.
            var assay = NormeRex.Data.ModelSerializer.DeserializeFile<NormeRex.Data.Xml.assay>(filePath);

            this.MigrateAssay(assay);

            // Overwrites the source file with the migrated model.
            var result = NormeRex.Data.ModelSerializer.SerializeToFile<NormeRex.Data.Xml.assay>(assay, filePath);
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the supported file extensions by migrator.
        /// </summary>
        protected override string SupportedFileExtensions => ".assay.xml";
        #endregion
    }
}
