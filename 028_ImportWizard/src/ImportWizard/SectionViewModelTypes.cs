namespace ImportWizard
{
    /// <summary>
    /// The view model of a plain configuration section (the one the section view model factory makes for a
    /// <c>PlainConfigSection</c>; the results section is one). Its members stand with the section view models,
    /// which are not built yet.
    /// </summary>
    internal partial class Container2
    {
    }

    /// <summary>
    /// The view model of a measurements section, whose import targets are shown on tabs (the measurements
    /// management control's data context). Its members stand with the section view models, which are not built yet.
    /// </summary>
    internal partial class ITabbedImportTarget
    {
    }

    /// <summary>
    /// What a container parameters section's view model is, beside its section: the calibration curve it edits.
    /// </summary>
    internal interface CalibrationCurve
    {
    }

    /// <summary>
    /// An item offered in a wizard's list: the text shown and the value it stands for.
    /// </summary>
    internal partial class Box<T>
    {
        public string Description { get; set; }

        public T TargetObject { get; set; }
    }
}
