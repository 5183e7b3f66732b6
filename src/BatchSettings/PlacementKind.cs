namespace BatchSettings
{
    /// <summary>
    /// Separate from MiraVia.LayoutType; None adds a third value, 2, with no MiraVia counterpart.
    /// </summary>
    enum PlacementKind
    {
        Plate,
        Rack,
        None
    };
}
