/*
 * Bundles everything a renderer needs for one image: the render kind, the layout, an optional
 * value matrix, a container index, the visual style and the heatmap scale. Callers can only build
 * it through the static factories, one per RenderType. The layout and rack factories attach no
 * matrix, and every factory except Heatmap takes the heatmap scale from the shared default.
 * RenderStyle and ImageSize carry the visual options and fill in fallbacks when given null. All
 * three classes derive from MarshalByRefObject, so another application domain can use them by
 * reference.
 */
using System;
using System.Drawing;

namespace NormeRex.PlugIns.LayoutRendering
{
    public class RenderSettings : MarshalByRefObject
    {
        private readonly RenderType type;
        private readonly Data.Layout.LayoutDetails.BaseLayout layoutDetails;
        private readonly Data.Pmc.IMatrix<double> matrix;
        private readonly int containerIndex;
        private readonly RenderStyle style;

        /// <summary>
        /// Private, so the factories below are the only way to create an instance. Named optional
        /// arguments let each factory set only what its render type uses, so matrix stays null and
        /// containerIndex stays zero when they are not passed.
        /// </summary>
        private RenderSettings(
            RenderType type,
            Data.Layout.LayoutDetails.BaseLayout layoutDetails,
            RenderStyle style = null,
            Data.Pmc.IMatrix<double> matrix = null,
            int containerIndex = 0,
            Data.HeatmapSettings.HeatmapScaleSettings heatmapSettings = null)
        {
            this.type = type;
            this.layoutDetails = layoutDetails;
            this.matrix = matrix;
            this.containerIndex = containerIndex;
            // A null style becomes one sized from the shared default image size. If that default
            // is also null, RenderStyle falls back again to an 800 by 500 ImageSize with default
            // units.
            this.style = style ?? new RenderStyle(App.Defaults.ImageDefaults.defaultImageSize);
            HeatmapSettings = heatmapSettings;
        }

        /// <summary>
        /// Unlike the readonly fields above, the heatmap scale can be replaced after construction
        /// through the HeatmapSettings setter.
        /// </summary>
        private Data.HeatmapSettings.HeatmapScaleSettings heatmapSettings;

        public RenderType Type => type;
        public Data.Layout.LayoutDetails.BaseLayout LayoutDetails => layoutDetails;
        public Data.Pmc.IMatrix<double> Matrix => matrix;
        public int ContainerIndex => containerIndex;
        public RenderStyle Style => style;

        public Data.HeatmapSettings.HeatmapScaleSettings HeatmapSettings
        {
            get => heatmapSettings;
            set => heatmapSettings = value;
        }

        /// <summary>
        /// Builds a plain layout render with no matrix attached. The heatmap scale comes from the
        /// shared default, not from the caller.
        /// </summary>
        public static RenderSettings Layout(Data.Layout.LayoutDetails.Layout layoutDetails, int containerIndex, RenderStyle style = null)
        {
            return new RenderSettings(RenderType.Layout, layoutDetails, style, containerIndex: containerIndex, heatmapSettings: App.Defaults.HeatmapDefaults.defaultHeatmapSettings);
        }

        /// <summary>
        /// Same as Layout, but it takes a RackLayout, stores it in the BaseLayout field and tags it
        /// RackLayout.
        /// </summary>
        public static RenderSettings RackLayout(Data.Layout.LayoutDetails.RackLayout layoutDetails, int containerIndex, RenderStyle style = null)
        {
            return new RenderSettings(RenderType.RackLayout, layoutDetails, style, containerIndex: containerIndex, heatmapSettings: App.Defaults.HeatmapDefaults.defaultHeatmapSettings);
        }

        /// <summary>
        /// EndpointMatrix and KineticMatrix differ only in their RenderType tag. Both attach the
        /// matrix and use the shared default heatmap scale.
        /// </summary>
        public static RenderSettings EndpointMatrix(Data.Layout.LayoutDetails.Layout layoutDetails, Data.Pmc.IMatrix<double> matrix, int containerIndex, RenderStyle style = null)
        {
            return new RenderSettings(RenderType.EndpointMatrix, layoutDetails, style, matrix, containerIndex: containerIndex, heatmapSettings: App.Defaults.HeatmapDefaults.defaultHeatmapSettings);
        }

        public static RenderSettings KineticMatrix(Data.Layout.LayoutDetails.Layout layoutDetails, Data.Pmc.IMatrix<double> matrix, int containerIndex, RenderStyle style = null)
        {
            return new RenderSettings(RenderType.KineticMatrix, layoutDetails, style, matrix, containerIndex: containerIndex, heatmapSettings: App.Defaults.HeatmapDefaults.defaultHeatmapSettings);
        }

        /// <summary>
        /// The only factory whose heatmap scale comes from the caller. Passing null here leaves
        /// HeatmapSettings null rather than falling back to the shared default.
        /// </summary>
        public static RenderSettings Heatmap(
            Data.Layout.LayoutDetails.Layout layoutDetails,
            Data.Pmc.IMatrix<double> matrix,
            int containerIndex,
            Data.HeatmapSettings.HeatmapScaleSettings heatmapScaleSettings,
            RenderStyle style = null)
        {
            return new RenderSettings(RenderType.Heatmap, layoutDetails, style, matrix, containerIndex, heatmapScaleSettings);
        }
    }

    /// <summary>
    /// Mutable visual options for a render; every property except Size can be changed after
    /// construction.
    /// </summary>
    public class RenderStyle : MarshalByRefObject
    {
        private readonly ImageSize size;

        public RenderStyle(ImageSize size = null)
        {
            // With no size given, the style uses an 800 by 500 image in the default units, taken
            // from the ImageSize constructor's optional arguments.
            this.size = size ?? new ImageSize();
        }

        public ImageSize Size => size;

        /// <summary>
        /// Starts as null, because no formatting object is created here.
        /// </summary>
        private Data.Xml.NumericalFormatting numericalFormatting;

        public Data.Xml.NumericalFormatting NumericalFormatting
        {
            get => numericalFormatting;
            set => numericalFormatting = value;
        }

        /// <summary>
        /// Starts false, as does shouldTrimImage below, while the remaining flags start true.
        /// </summary>
        private bool shouldDrawLegend;

        public bool ShouldDrawLegend
        {
            get => shouldDrawLegend;
            set => shouldDrawLegend = value;
        }

        private bool shouldTrimImage;

        public bool ShouldTrimImage
        {
            get => shouldTrimImage;
            set => shouldTrimImage = value;
        }

        /// <summary>
        /// Field initializers set the starting values: bracketed ratio factors, Tahoma font, border
        /// thickness 5, minimum font size 1, circle positions, transparent background and position
        /// headers on.
        /// </summary>
        private FactorDisplay factorDisplay = FactorDisplay.BracketedRatio;

        public FactorDisplay FactorDisplay
        {
            get => factorDisplay;
            set => factorDisplay = value;
        }

        private string fontName = "Tahoma";

        public string FontName
        {
            get => fontName;
            set => fontName = value;
        }

        private float layoutBorderThickness = 5f;

        public float LayoutBorderThickness
        {
            get => layoutBorderThickness;
            set => layoutBorderThickness = value;
        }

        private float minPixelFontSize = 1f;

        public float MinPixelFontSize
        {
            get => minPixelFontSize;
            set => minPixelFontSize = value;
        }

        private PositionType positionType = PositionType.Circle;

        public PositionType PositionType
        {
            get => positionType;
            set => positionType = value;
        }

        private bool transparentBackground = true;

        public bool TransparentBackground
        {
            get => transparentBackground;
            set => transparentBackground = value;
        }

        private bool usePositionHeaders = true;

        public bool UsePositionHeaders
        {
            get => usePositionHeaders;
            set => usePositionHeaders = value;
        }
    }

    /// <summary>
    /// Width, height and units are all fixed at construction and cannot be changed afterwards.
    /// </summary>
    public class ImageSize : MarshalByRefObject
    {
        private readonly float width;
        private readonly float height;
        private readonly Data.Xml.SizeUnits sizeUnits;

        /// <summary>
        /// With every argument omitted, the size is 800 wide by 500 high in default(SizeUnits),
        /// which is the enum member with value zero.
        /// </summary>
        public ImageSize(float width = 800, float height = 500, Data.Xml.SizeUnits sizeUnits = default(Data.Xml.SizeUnits))
        {
            this.width = width;
            this.height = height;
            this.sizeUnits = sizeUnits;
        }

        public float Width => width;
        public float Height => height;
        public Data.Xml.SizeUnits SizeUnits => sizeUnits;
    }
}
