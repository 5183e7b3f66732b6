using System.Xml.Serialization;

namespace MiraVia
{
	#region Enums

	/// <summary>
	/// Describes the format of the _overlays.
	/// </summary>
	public enum LayoutType
	{
		/// <summary>
		/// Order sets the underlying values 0 and 1; reordering changes what stored numbers mean.
		/// </summary>
		Plate,
		Rack,
	};

	/// <summary>
	/// Specifies the various data types, that are valid for
	/// attributes in <see cref="InherentType.User"/>-defined layouts.
	/// </summary>
	/// <remarks>
	/// <list type="bullet">
	/// <item><see cref="OverlayDataType.Float"/> - floating-point number</item>
	/// <item><see cref="OverlayDataType.Numeric"/> - integer numbers, may include numberspace</item>
	/// <item><see cref="OverlayDataType.String"/> - may contain chars and numbers, but are treated as string then</item>
	/// </list>
	/// </remarks>
	public enum OverlayDataType
	{
        /// <summary>Integer numbers</summary>
        Numeric,
		/// <summary>
		/// Values follow declaration order, Numeric being 0; inserting a member shifts later
		/// values.
		/// </summary>
		String,
		Float,
	};

    /// <summary>
    /// Specifies the reverved space for well and attribute descriptions.
    /// </summary>
    /// <remarks>
    /// Specifies how often data can be applied to a single well during a whole run.
    /// <list type="bullet">
    /// <item><description>
    /// <see cref="SampleType"/> contains the <see cref="InherentType"/> from a single sample/well.
    /// </description></item>
    /// <item><description>
    /// <see cref="Pos"/> specifies the position of each sample, as used
    /// in a rack, int the form <i>0:5, 4:9, 4:K</i> etc.
    /// <b>One</b> position entry is, therefore, used for a <b>whole</b> run.
    /// </description></item>
    /// </list>
    /// </remarks>
    public enum OverlayType
    {
        /// <summary>
        /// SampleType is 0 and Pos is 1; keep the order where numeric values are stored.
        /// </summary>
        SampleType,
        Pos,
    }

    /// <summary>
    /// Specifies one of the pre-defined, in the "factory" created layouts.
    /// </summary>
    /// <remarks>
    /// <list type="bullet">
    /// <item><description><see cref="Unused"/> - not in use</description></item>
    /// <item><description><see cref="InherentType.Standard"/> - contains the concentration and standarddata
    /// for each standardcurve-point</description></item>
    /// <item><description><see cref="Control"/> - contains specific concentration and guidelimits
    /// to identify well-data</description></item>
    /// <item><description><see cref="Blank"/>- may contain concentration of the blank data</description></item>
    /// <item><description><see cref="Unknown"/> - contains the samplename of each well</description></item>
    /// <item><description><see cref="Spike"/> - contains the concentration of the spikesolution</description></item>
    /// <item><description><see cref="User"/> - the user defines this type using the "Attributes"-dialog</description></item>
    /// </list>
    /// </remarks>
    public enum InherentType
    {
        /// <summary>
        /// Unused is 0, the default for an uninitialised field of this type.
        /// </summary>
        Unused,
        Standard,
        Control,
        Blank,
        Unknown,
        Spike,
        /// <summary>
        /// User is the last value; add new members after it to keep existing numbers stable.
        /// </summary>
        User,
    };

	#endregion Enums
}
