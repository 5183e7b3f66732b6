/*
 * Builds per-position colour maps for plate and rack layouts, and looks up the colours of sample
 * types. The BaseLayout entry point hands off to the Layout or RackLayout overload. Each overload
 * turns its sample types' colour strings into a dictionary keyed by type id, then passes it to a
 * grid walker that numbers positions row by row from 1 and fills a ColoringSchema. A position
 * keeps the default inner colour when it is unused, its type id is missing, or its colour string
 * did not convert to a Color.
 */
using System;
using System.Linq;
using System.Windows.Media;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.Data.Xml
{
    public static class UserLayoutExtensions
    {
        public const string UnusedSampleTypeName = "Unused";

        /// <summary>
        /// The string form of the same white as UnusedSampleTypeColor, so UnusedSampleType's Colour
        /// converts back to white through ColorConverter.
        /// </summary>
        public static readonly string UnusedSampleTypeColorName = Colors.White.ToString();

        public static readonly Color UnusedSampleTypeColor = Colors.White;

        public static readonly SampleType UnusedSampleType = new SampleType
        {
            Id = 1,
            Name = UnusedSampleTypeName,
            Colour = UnusedSampleTypeColorName
        };

        /// <summary>
        /// Compares each container with the one before it using SequenceEqual on Positions, so one
        /// differing pair gives false. Because equality carries over from pair to pair, checking
        /// neighbours is enough to show that all containers match. Zero or one container returns
        /// true.
        /// </summary>
        public static bool IsMonoLayout(this Layout.LayoutDetails.Layout layout)
        {
            var startingContainerIndex = 1;

            while (startingContainerIndex < layout.Containers.Count)
            {
                var prevContainer = layout.Containers[startingContainerIndex - 1];
                var currentContainer = layout.Containers[startingContainerIndex];

                if (!prevContainer.Positions.SequenceEqual(currentContainer.Positions))
                {
                    return false;
                }

                startingContainerIndex++;
            }

            return true;
        }

        public static ColoringSchema GetColoringSchema(
            this BaseLayout layout,
            int plateIndex = 0)
        {
            // Any BaseLayout that is not a Layout is cast to RackLayout, which throws for other
            // subtypes. For racks, plateIndex is ignored.
            return layout is Layout.LayoutDetails.Layout userLayout
                ? userLayout.GetColoringSchema(plateIndex)
                : ((RackLayout)layout).GetColoringSchema();
        }

        public static ColoringSchema GetColoringSchema(
            this Layout.LayoutDetails.Layout layout,
            int plateIndex = 0)
        {
            var sampleTypes = layout.SampleTypes;
            // ToDictionary throws on duplicate sample type ids. The values are object because
            // ConvertFromString returns object.
            var sampleTypesIdsAndColors = sampleTypes.ToDictionary(x => x.Id, x => ColorConverter.ConvertFromString(x.Colour));

            // A negative plateIndex picks the first container, or null when there are none.
            // Otherwise the plate index is first mapped to a container index.
            var container = plateIndex < 0
                ? layout.Containers.FirstOrDefault()
                : layout.Containers[layout.GetContainerIndexByPlateIndex(plateIndex)];

            return GetColoringSchema(container, (uint)layout.Width, (uint)layout.Height, sampleTypesIdsAndColors);
        }

        private static ColoringSchema GetColoringSchema(this RackLayout layout)
        {
            var sampleTypes = layout.SampleTypes;
            var sampleTypesIdsAndColors = sampleTypes.ToDictionary(x => x.Id, x => ColorConverter.ConvertFromString(x.Colour));

            return GetColoringSchema(layout, (uint)layout.Width, (uint)layout.Height, sampleTypesIdsAndColors);
        }

        static ColoringSchema GetColoringSchema(Container container, uint width, uint height, System.Collections.Generic.Dictionary<int, object> sampleTypesIdsAndColors)
        {
            var coloringSchema = new ColoringSchema();

            for (uint row = 0; row < height; row++)
            {
                for (uint col = 0; col < width; col++)
                {
                    // Positions are numbered from 1 in row-major order. With width 12, row 1 and
                    // col 0 give position 13, which is read from Positions[12].
                    var position = row * width + col + 1;

                    // Positions must hold at least width × height entries, or the indexer throws.
                    var sampleInfo = container.Positions[(int)position - 1];
                    var color = NormeRexMeasurementsConstants.DefaultPlatePositionInnerColor;

                    if (sampleInfo.IsUsed && sampleTypesIdsAndColors.ContainsKey(sampleInfo.TypeId))
                    {
                        // Only values that actually converted to a Color replace the default.
                        if (sampleTypesIdsAndColors[sampleInfo.TypeId] is Color c)
                        {
                            color = c;
                        }
                    }

                    coloringSchema[position] = color;
                }
            }

            return coloringSchema;
        }

        static ColoringSchema GetColoringSchema(RackLayout layout, uint width, uint height, System.Collections.Generic.Dictionary<int, object> sampleTypesIdsAndColors)
        {
            var coloringSchema = new ColoringSchema();

            for (uint row = 0; row < height; row++)
            {
                for (uint col = 0; col < width; col++)
                {
                    var position = row * width + col + 1;

                    // Unlike the container walker, ElementAtOrDefault returns the default element
                    // instead of throwing when Positions is shorter than the grid.
                    var sampleInfo = layout.Positions.ElementAtOrDefault((int)position-1);
                    var color = NormeRexMeasurementsConstants.DefaultPlatePositionInnerColor;

                    if (sampleInfo.IsUsed && sampleTypesIdsAndColors.ContainsKey(sampleInfo.TypeId))
                    {
                        if (sampleTypesIdsAndColors[sampleInfo.TypeId] is Color c)
                        {
                            color = c;
                        }
                    }

                    coloringSchema[position] = color;
                }
            }

            return coloringSchema;
        }
        public static Color GetSampleTypeColor(
            this Layout.LayoutDetails.Layout layout,
            int sampleTypeId)
        {
            // The null-conditional makes a null layout fall through to white, as does an unknown
            // id.
            var sampleType = layout?.SampleTypes.FirstOrDefault(x => x.Id == sampleTypeId);

            if (sampleType != null)
            {
                var colorObj = ColorConverter.ConvertFromString(sampleType.Colour);

                // A colour string that converts to something other than a Color also falls back to
                // white.
                if (colorObj is Color c)
                {
                    return c;
                }
            }

            return Colors.White;
        }

        public static string GetSampleTypeColorName(
            this Layout.LayoutDetails.Layout layout,
            int sampleTypeId)
        {
            var sampleType = layout?.SampleTypes.FirstOrDefault(x => x.Id == sampleTypeId);

            if (sampleType != null)
            {
                return sampleType.Colour;
            }

            // An empty string means a null layout or an unknown sample type id.
            return "";
        }
    }
}
