namespace NormeRex.UserLayout.Selector
{
    /// <summary>
    /// How the size of each item of the user layout selector is determined (its SizingMethod):
    /// the control and its item size converters read it, the wizards set it.
    /// </summary>
    public enum ItemSizingMethod
    {
        FixedWidth3By2,
        UniformToWidth,
        Fill,
        FillWidth,
        SetImageSizeAuto
    }

    /// <summary>
    /// For which layouts the selector draws one preview image a container: every layout, or only
    /// layouts with more than one container.
    /// </summary>
    public enum PreviewMode
    {
        All,
        MultiOnly
    }
}
