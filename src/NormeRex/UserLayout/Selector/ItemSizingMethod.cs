namespace NormeRex.UserLayout.Selector
{
    /// <summary>
    /// How the size of each item of the user layout selector is determined (its SizingMethod):
    /// written from the control, its item size converters and the wizards that set it.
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
