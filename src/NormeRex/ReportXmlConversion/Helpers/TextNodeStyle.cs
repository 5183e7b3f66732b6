using System.Drawing;

namespace NormeRex.ReportXmlConversion.Helpers
{
    using ReportExport;
    using NormeRex.Data.Xml;

    /// <summary>
    /// Describes styling option for a text node.
    /// </summary>
    /// <remarks>
    /// Use <see cref="TextNodeStyleBuilder.Create(ReportTextStyle)"/> to create
    /// an instance of this class.
    /// </remarks>
    public class TextNodeStyle
    {
        private readonly string _icon;

        private readonly Color _background;

        /// <summary>
        /// Instantiates a new instance of the <see cref="TextNodeStyle"/>
        /// class.
        /// </summary>
        /// <remarks>
        /// This constructor creates an invisible (transparent background
        /// and no icon) style.
        /// </remarks>
        public TextNodeStyle()
            : this(background: Color.Empty, icon: StringHolder.Value)
        {

        }

        /// <summary>
        /// Instantiates a new instance of the <see cref="TextNodeStyle"/>
        /// class.
        /// </summary>
        /// <param name="background">
        /// The solid backround used for the item.
        /// </param>
        /// <param name="icon">
        /// The icon name or file path.
        /// </param>
        public TextNodeStyle(Color background, string icon)
        {
            _background = background;
            _icon = icon;
        }

        /// <summary>
        /// Gets the icon that should be used for a node styled with
        /// this <see cref="TextNodeStyle"/> instance.
        /// </summary>
        public string Icon { get { return _icon; } }

        /// <summary>
        /// Gets the solid background color that should be used for a node
        /// styled with this <see cref="TextNodeStyle"/> instance.
        /// </summary>
        public Color Background { get { return _background; } }
    }

    /// <summary>
    /// Factory class for creating <see cref="TextNodeStyle"/> instances
    /// based on a <see cref="ReportTextStyle"/> value.
    /// </summary>
    public static class TextNodeStyleBuilder
    {
        /// <summary>
        /// Creates a new <see cref="TextNodeStyle"/> instance with the
        /// specified settings for background color and icon.
        /// </summary>
        /// <param name="type"><see cref="ReportTextStyle"/> value to base
        /// the returned instance on.</param>
        /// <returns>A new <see cref="TextNodeStyle"/> instance.</returns>
        public static TextNodeStyle Create(ReportTextStyle type)
        {
            // None and Body both map to the empty style, so neither draws a background or an icon.
            switch (type)
            {
                case ReportTextStyle.None:
                    return new TextNodeStyle();
                case ReportTextStyle.Attention:
                    // http://www.december.com/html/spec/colorpale.html
                    return new TextNodeStyle(
                                Color.FromArgb(255, 242, 204), // "#FFF2CC"
                                "note_pinned");
                case ReportTextStyle.Info:
                    return new TextNodeStyle(
                                Color.FromArgb(217, 225, 242), // "#D9E1F2"
                                "information");
                case ReportTextStyle.Warning:
                    return new TextNodeStyle(
                                Color.FromArgb(252, 228, 214), // "#FCE4D6"
                                "sign_warning");
                case ReportTextStyle.Note:
                    return new TextNodeStyle(
                                ReportHelpers.ParseColor("#EBF1DE"), // http://www.december.com/html/spec/colorpale.html
                                ReportTextStyle.Note.ToString());
                case ReportTextStyle.Success:
                    return new TextNodeStyle(
                                ReportHelpers.ParseColor("#F2DCDB"), // http://www.december.com/html/spec/colorpale.html
                                ReportTextStyle.Success.ToString());
                case ReportTextStyle.Body:
                    return new TextNodeStyle();
                default:
                    // Any ReportTextStyle value not listed here throws, so new enum members need a
                    // case added.
                    throw new System.ArgumentOutOfRangeException("type", type, StringHolder.Value);
            }
        }
    }

}
