/*
 * Wraps a sample-group expression section of the assay XML model as a config section. It copies
 * the data title, description, TransNum and sample type selector flag into read-only fields once,
 * and exposes them through getters.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Models;

namespace ImportWizard
{
    internal class ExpressionBySampleGroupSection : ConfigSectionBase
    {
        readonly string _dataTitle;

        readonly string _description;
        readonly int _transNum;
        readonly bool _showSampleTypesSelector;

        /// <summary>
        /// Values are copied here, so later edits to xmlSection are not seen. A null xmlSection
        /// throws on the first member read.
        /// </summary>
        public ExpressionBySampleGroupSection(assaySection section, assaySectionExpressionBySampleGroup xmlSection)
            : base(section)
        {
            _dataTitle = xmlSection.DataTitle;
            _description = xmlSection.Description;
            _transNum = xmlSection.TransNum;
            _showSampleTypesSelector = xmlSection.ShowSampleTypesSelector;
        }

        public string DataTitle
        {
            get { return _dataTitle; }
        }

        public string Description
        {
            get { return _description; }
        }

        public int TransNum
        {
            get { return _transNum; }
        }

        public bool ShowSampleTypesSelector
        {
            get { return _showSampleTypesSelector; }
        }


    }
}
