namespace WPFPlateControl.MouseEvents
{
    /// <summary>
    /// The delegate.
    /// </summary>
    /// <param name="mouseButton">The mouse button.</param>
    /// <param name="locationType">The locationType location type.</param>
    /// <param name="iData">The index into the data.</param>
    public delegate void LocationMouseButtonDoubleClickEventHandler(WPFPlateControl.Enumerations.MouseButton mouseButton, WPFPlateControl.Enumerations.LocationType locationType, int iData);

    /// <summary>
    /// The delegate.
    /// </summary>
    /// <param name="mouseButton">The mouse button.</param>
    /// <param name="locationType">The locationType location type.</param>
    /// <param name="iData">The index into the data.</param>
    public delegate void LocationMouseButtonDownEventHandler(WPFPlateControl.Enumerations.MouseButton mouseButton, WPFPlateControl.Enumerations.LocationType locationType, int iData);

    /// <summary>
    /// The delegate.
    /// </summary>
    /// <param name="mouseButton">The mouse button.</param>
    /// <param name="locationType">The locationType location type.</param>
    /// <param name="iData">The index into the data.</param>
    public delegate void LocationMouseButtonUpEventHandler(WPFPlateControl.Enumerations.MouseButton mouseButton, WPFPlateControl.Enumerations.LocationType locationType, int iData);

    /// <summary>
    /// The delegate.
    /// </summary>
    /// <param name="locationType">The locationType location type.</param>
    /// <param name="iData">The index into the data.</param>
    public delegate void LocationMouseOverEventHandler(WPFPlateControl.Enumerations.LocationType locationType, int iData);
}
