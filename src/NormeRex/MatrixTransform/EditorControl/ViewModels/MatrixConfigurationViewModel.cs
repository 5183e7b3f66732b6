/*
 * Drives the matrix configuration editor: it picks a bindings XML template by the selection's
 * group type, patches that document for the selected matrix and publishes it through Bindings and
 * BindingsDocument. Setting SelectedTableIndex rebuilds the bindings at once, reading
 * MultiSelectionType, SelectedRawIndex and SelectedMatrixId at that moment, so those should be set
 * first. When the edited model changes, it records an audit entry and asks Hub to validate. It
 * then rebuilds the bindings on the UI thread after a short delay if the formatting type changed
 * or a group type is set.
 */
namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using Common;
    using Data.Helpers;
    using Data.Xml;
    using Desktop.Security;
    using GalaSoft.MvvmLight.Threading;
    using Helpers;
    using PlugIns;

    internal sealed class MatrixConfigurationViewModel :
        ConfigurationViewModelBase
    {
        /// <summary>
        /// Placeholder in CalcNameBindingXpath that GetCalcNameXpath swaps for the 1-based output
        /// matrix position.
        /// </summary>
        private const string DefaultCalcMatrixValue = "-1";

        private const string RawNameBindingXpath = "/../mta:Raw/mta:Matrix[0]/@Name";

        /// <summary>
        /// Template with two placeholders: "0" takes the transform position and "-1" takes the
        /// output matrix position, both 1-based.
        /// </summary>
        private const string CalcNameBindingXpath = "/../mta:Transforms/mta:Transform[0]/mta:Matrices/mta:Output/mta:Matrix[-1]/@Name";

        /// <summary>
        /// Index of the matrix being edited, or -1 when none is; UpdateBindings and the formatting
        /// lookups read it.
        /// </summary>
        private int _selectedMatrixIndex;

        public MatrixConfigurationViewModel(IDependencyContainer container)
            : base(container)
        {
            MultipleEditModeAdviseMessageItemName = "matrix";
            MultipleEditModeAdviseMessage = string.Format(
                BatchMessageTemplate,
                MultipleEditModeAdviseMessageItemName,
                "matrices");
            // Both indexes start at -1, so no matrix counts as selected and the calculated-name
            // XPath is used until a raw index is set.
            _selectedMatrixIndex = -1;
            SelectedRawIndex = -1;

        }

        public override string Title
        {
            get
            {
                // With null SelectedIndexes the comparison is false, so the single-selection title
                // is used; only two or more selected indexes give the plural title.
                return SelectedIndexes?.Length > 1 ? GetMultiSelectedTitle() : GetSingleSelectionTitle();
            }
        }

        public override int SelectedTableIndex
        {
            get
            {
                return _selectedMatrixIndex;
            }

            set
            {
                // The field is stored first because UpdateBindings reads it to decide whether to
                // patch per-matrix properties.
                _selectedMatrixIndex = value;
                UpdateBindings();
                UpdateConfigurationManagerVisibility(value);
                RaiseHeaderPropertiesChanged(); 
            }
        }

        public int SelectedRawIndex { get; set; }

        public string SelectedMatrixId { get; set; }

        public MatrixGroupType MultiSelectionType { get; set; }

        public override bool HasReadOnlyPermissions
        {
            // Read-only whenever the security layer refuses the EditMatrices operation; the check
            // runs on every read.
            get { return !EnhancedSecurity.CanPerformOperation(Operations.EditMatrices, false, false); }
        }
        protected override string GetGeneralTitle()
        {
            return "Matrix Configuration";
        }

        protected override string FormatSpecifiedTitle()
        {
            return (_specifiedTitle + " Matrix");
        }

        protected override string GetMultiSelectedTitle()
        {
            return "Matrices Configuration";
        }

        protected override void HandleConfigXmlUpdated(MatrixTransformAnalysis oldModel)
        {
            // The audit entry is written before validation, so it is recorded even when no delayed
            // rebind follows.
            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.EditMatrices);
            Hub.ValidateMatrixUpdated(oldModel, _selectedMatrixIndex, SelectedIndexes, BindingsDocument);
            //// if viewing a matrix, rebuild bindings for new model after a short delay to ensure the Matrices collection has been updated first
            if (_selectedMatrixIndex > -1 && oldModel != null)
            {
                DelayActionWorkaround(() => AdjustBindingsForModel(oldModel));
            }
        }
        private void DelayActionWorkaround(Action action)
        {
            // The wait runs on a pool thread so the caller is not blocked; the action itself is
            // then marshalled back to the UI thread.
            bool stateChanged = ThreadPool.QueueUserWorkItem(
                o =>
                {
                    Thread.Sleep(100);
                    DispatcherHelper.CheckBeginInvokeOnUI(action);
                });
        }
        private void AdjustBindingsForModel(MatrixTransformAnalysis oldModel)
        {
            // Compares the formatting type of the same matrix in the old and new models, where two
            // missing settings count as equal; DecimalPlaces changing to SignificantFigures
            // triggers a rebuild, so the precision minimum moves from 0 to 1.
            NumericalFormattingType? oldNumFormatType = oldModel.Matrices.ElementAt(_selectedMatrixIndex).NumericalFormatting?.Type;
            NumericalFormattingType? newNumFormatType = Hub.Matrices.ElementAt(_selectedMatrixIndex).NumericalFormatting?.Type;
            if (oldNumFormatType != newNumFormatType || MultiSelectionType != MatrixGroupType.None)
            {
                UpdateBindings();
            }
        }

        protected override void UpdateBindings()
        {
            XDocument bindingDoc = GetBindingsFile();
            if (_selectedMatrixIndex > -1)
            {
                // Hands the helper the "0" token and the selected matrix index before any other
                // patching.
                BindingsUpdateHelper.UpdateBindingsIndexes(bindingDoc, "0", _selectedMatrixIndex);
                //// create the properties collection based on the multiple item selection
                if (SelectedIndexes?.Length > 1)
                {
                    try
                    {
                        // Only properties common to all selected matrices are styled; a failure is
                        // logged and reported, and the name and precision patches still run.
                        var commonProperties = MultipleSelectionMatrixHelper.GetItemCommonProperties(Hub.Matrices.ToArray(), bindingDoc, SelectedIndexes).ToArray();
                        BindingsUpdateHelper.UpdateBindingsPropertiesStyles(bindingDoc, commonProperties);
                    }
                    catch (Exception ex)
                    {
                        Logger.Debug("An internal error occurred.", ex);
                        NotificationService.Show("An internal error occurred. See the application log for more details.", "NormeRex",
                            NormeRex.PlugIns.Notifications.NotificationType.Error);
                    }
                }

                // A non-negative raw index marks a raw matrix, which chooses the raw-name XPath
                // instead of the calculated one.
                var isRaw = SelectedRawIndex > -1;

                UpdateMatrixNameXpath(bindingDoc, isRaw);
                UpdateFormattingPrecision(bindingDoc);
            }

            // The case-insensitive text comparison leaves BindingsDocument and Bindings untouched
            // when the rebuilt document matches the current text.
            if (Bindings == null || !Bindings.Equals(bindingDoc.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                BindingsDocument = bindingDoc;
                Bindings = bindingDoc.ToString();
            }
        }

        private XDocument GetBindingsFile()
        {
            var bindingsFile = GetBindingsFileName();
            return BindingsUpdateHelper.LoadBindingsDocument(bindingsFile);
        }

        private string GetBindingsFileName()
        {
            string str;
            // Example: MultipleNumeric yields "Matrices.Multiple Numerical".
            switch (MultiSelectionType)
            {
                case MatrixGroupType.SingleEndpoint:
                    str = "Endpoint";
                    break;
                case MatrixGroupType.SingleKineticOrScan:
                    str = "KineticOrScan";
                    break;
                case MatrixGroupType.SingleFieldNumeric:
                    str = "FieldNumerical";
                    break;
                case MatrixGroupType.SingleFieldString:
                    str = "FieldString";
                    break;
                case MatrixGroupType.MultipleEndpoint:
                    str = "Multiple Endpoint";
                    break;
                case MatrixGroupType.MultipleNumeric:
                    str = "Multiple Numerical";
                    break;
                case MatrixGroupType.MultipleField:
                    str = "Multiple Field";
                    break;
                default:
                    // The default case covers combined flags: any overlap with the Multiple*
                    // groups selects "Multiple Any", otherwise there is no name part.
                    str = (MultiSelectionType & (MatrixGroupType.MultipleEndpoint | MatrixGroupType.MultipleNumeric | MatrixGroupType.MultipleField)) > 0 ? "Multiple Any" : null;
                    break;
            }

            // Without a name part (None, or single kinds combined) the empty bindings are used.
            return str != null
                ? "Matrices." + str
                : EmptyBindingsFileName;
        }

        private void UpdateFormattingPrecision(XDocument document)
        {
            // Needs _selectedMatrixIndex to be a valid position in Hub.Matrices, since ElementAt
            // throws otherwise; UpdateBindings calls this only for indexes above -1.
            NumericalFormattingType? type = Hub.Matrices.ElementAt(_selectedMatrixIndex).NumericalFormatting?.Type ?? null;
            if (type != null)
            {
                // Significant figures need at least one digit, so their minimum precision is 1;
                // decimal places, other types and no formatting all allow 0.
                switch (type)
                {
                    case NumericalFormattingType.DecimalPlaces:
                        UpdateFormattingPrecisionMin(document, 0);
                        break;
                    case NumericalFormattingType.SignificantFigures:
                        UpdateFormattingPrecisionMin(document, 1);
                        break;
                    default:
                        UpdateFormattingPrecisionMin(document, 0);
                        break;
                }
            }
            else
            {
                UpdateFormattingPrecisionMin(document, 0);
            }
        }

        private void UpdateFormattingPrecisionMin(XDocument document, int value)
        {
            // Writes the value as the Min attribute of the Precision property in the "Numerical
            // Formatting" category.
            BindingsUpdateHelper.UpdatePropertyAttribute(document,
                "Numerical Formatting",
                "Precision",
                "Min",
                string.Format("{0}", value));
        }

        private void UpdateMatrixNameXpath(XDocument document, bool isRawMatrix)
        {
            // Without a General/Name property the document is left unchanged.
            var nameProperty = document.XPathSelectElement("/Bindings/Categories/Category[@Name=\"General\"]/Property[@Name=\"Name\"]");

            if (nameProperty != null)
            {
                if (isRawMatrix)
                {
                    nameProperty.Attribute("XPath").Value = GetRawNameXpath();
                }
                else
                {
                    // Calculated matrices also get a RegEx of .+, so an empty name is rejected
                    // with the given message.
                    nameProperty.Attribute("XPath").Value = GetCalcNameXpath();
                    nameProperty.Add(new XAttribute("RegEx", ".+"));
                    nameProperty.Add(new XAttribute("RegExErrorMessage", "Please provide a name for the matrix."));
                }
            }
        }

        private string GetRawNameXpath()
        {
            return RawNameBindingXpath.Replace("0", (SelectedRawIndex + 1).ToString());
        }

        private string GetCalcNameXpath()
        {
            var matrixPath = string.Empty;
            int transformIndex;
            int matrixIndex;
            // Finds the transform and output matrix holding SelectedMatrixId; a transform index of
            // -1 leaves the path empty.
            Hub.GetTransformMatrixIndexesCalculatedMatrix(SelectedMatrixId, out transformIndex, out matrixIndex);
            if (transformIndex > -1)
            {
                // For transform 1 and matrix 4 the path ends in
                // mta:Transform[2]/mta:Matrices/mta:Output/mta:Matrix[5]/@Name; the "0" is
                // replaced first with a positive number, so the "-1" is still intact for the
                // second replacement.
                matrixPath = CalcNameBindingXpath.Replace(
                    "0",
                    (transformIndex + 1).ToString()).Replace(DefaultCalcMatrixValue, (matrixIndex + 1).ToString());
            }
            return matrixPath;
        }
    }
}
