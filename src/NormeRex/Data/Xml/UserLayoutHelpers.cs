using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using NormeRex.Data.Layout;


namespace NormeRex.Data.Xml
{
    using Layout = NormeRex.Data.Layout.LayoutDetails.Layout;
    using RackLayout = NormeRex.Data.Layout.LayoutDetails.RackLayout;
    using BaseLayout = NormeRex.Data.Layout.LayoutDetails.BaseLayout;
    using Container = NormeRex.Data.Layout.LayoutDetails.Container;
    using SampleInfo = NormeRex.Data.Layout.LayoutDetails.SampleInfo;
    using RackSampleInfo = NormeRex.Data.Layout.LayoutDetails.RackSampleInfo;

    /// <summary>
    /// Various Helpers to assist in moving between the (stupid) NormeRex
    /// serialized Xml model to and from the Layout model
    /// </summary>
    public static class UserLayoutHelpers
    {
        #region Comparers

        /// <summary>
        /// One comparer instance serves every comparer property, created on first use.
        /// </summary>
        private static readonly Lazy<LayoutEqualityComparer> Comparer = new Lazy<LayoutEqualityComparer>();

        /// <summary>
        /// Get a layout from various ways
        /// </summary>
        /// <param name="assayRunDetails"></param>
        /// <param name="assay"></param>
        /// <returns></returns>
        public static UserLayoutType GetUserLayout(AssayRunDetails assayRunDetails, assay assay)
        {
            if (assay == null) throw new ArgumentNullException("assay");
            string layoutStr;
            if (assayRunDetails == null)
            {
                // With no run details the first stored layout is the only source, so an empty list
                // cannot be resolved.
                if (assay.Layouts.Items == null || assay.Layouts.Items.Count() == 0)
                {
                    throw new System.IO.InvalidDataException("There are no layouts defined in the assay (and no assayRunDetails provided)");
                }
                var simpleLayout = assay.Layouts.Items[0] as SimpleLayout;
                if (simpleLayout == null) throw new NotImplementedException("Currently only SimpleLayout layout supported");
                layoutStr = simpleLayout.Value;
            }
            else
            {
                // Run details take priority over the assay's stored layouts; the text form is
                // preferred and the stored typed layout is returned only when the text is null or
                // empty.
                layoutStr = assayRunDetails.Assay.UserData.Layout.Data;

                if (string.IsNullOrEmpty(layoutStr))
                {
                    return assayRunDetails.Assay.UserData.Layout.UserLayout;
                }
            }

            // The text is parsed against the assay's own Height, Width and SampleTypes, so run
            // text must match those dimensions.
            return GetUserLayout(assay.Layouts, layoutStr);
        }


        /// <summary>
        /// Gets the (optional) Csv formatted layout (SimpleLayout)
        /// </summary>
        /// <param name="assayLayouts"></param>
        /// <param name="layoutIndex"></param>
        /// <returns></returns>
        public static string GetCsvLayout(this assayLayouts assayLayouts, int layoutIndex = 0)
        {
            if (assayLayouts == null) throw new ArgumentNullException("assayLayouts");
            // An index beyond Items gives null, which matches neither type and returns null rather
            // than throwing; a null Items throws.
            var item = assayLayouts.Items.ElementAtOrDefault(layoutIndex);
            if (item as UserLayoutType != null)
            {
                var layout = (UserLayoutType) item;
                return ConvertToCsvData(layout);
            }
            if (item as SimpleLayout != null)
            {
                var layout = (SimpleLayout) item;
                return layout.Value;
            }
            return null;
        }

        /// <summary>
        /// Get the layout at a specific index
        /// </summary>
        /// <param name="assayLayouts"></param>
        /// <param name="layoutIndex"></param>
        /// <returns></returns>
        public static UserLayoutType GetUserLayout(this assayLayouts assayLayouts, int layoutIndex)
        {
            if (assayLayouts == null) throw new ArgumentNullException("assayLayouts");
            var item = assayLayouts.Items.ElementAtOrDefault(layoutIndex);
            if (item as UserLayoutType != null)
            {
                return (UserLayoutType) item;
            }
            if (item as SimpleLayout != null)
            {
                // A stored text layout is expanded with this same assayLayouts' dimensions.
                return assayLayouts.GetUserLayout(((SimpleLayout) item).Value);
            }
            return null;
        }

        /// <summary>
        /// Create a UserLayout from a specific (provided/selected/other) Csv formatted layout
        /// </summary>
        /// <param name="assayLayouts"></param>
        /// <param name="csvLayout"></param>
        /// <returns></returns>
        public static UserLayoutType GetUserLayout(this assayLayouts assayLayouts, string csvLayout)
        {
            if (assayLayouts == null) throw new ArgumentNullException("assayLayouts");
            if (string.IsNullOrEmpty(csvLayout)) throw new ArgumentNullException("csvLayout");

            // The text form is flat pairs "TypeId,Group" per position, so position i reads entries
            // 2i and 2i+1; a 2x3 plate needs 12 entries, e.g. "1,0,2,1,..." gives position 1
            // TypeId 1 Group 0. Fewer entries than 2 * Height * Width throws
            // IndexOutOfRangeException, extra entries are ignored, and a non-numeric entry throws
            // FormatException from int.Parse.
            var positions = csvLayout.Split(new[] {','});

            var height = assayLayouts.Height;
            var width = assayLayouts.Width;

            // The result is always typed as a Plate with one light layout; ids run from 1 while
            // the text is read from 0, so Id is i+1.
            var userLayout = new UserLayoutType
                             {
                                 Type = LayoutType.Plate,
                                 LayoutDimensions = new UserLayoutTypeLayoutDimensions{ Height = height, Width = width},
                                 SampleTypes = assayLayouts.SampleTypes,
                                 SingleLayoutLight = new UserLayoutTypeSingleLayoutLight
                                                     {
                                                         NumPositions = height * width,
                                                         LayoutPositions = Enumerable.Range(0, height*width)
                                                             .Select(i => new UserLayoutTypeSingleLayoutLightLayoutPos
                                                                          {
                                                                              Group = int.Parse(positions[2 * i + 1]),
                                                                              Id = i+1,
                                                                              TypeId = int.Parse(positions[2 * i])
                                                                          }).ToArray()
                                                     }

                             };

            return userLayout;
        }

        /// <summary>
        /// Convert to "LayoutEditorPopulationRule" type which is a proper class with "Specified" bools
        /// </summary>
        /// <param name="rules"></param>
        /// <returns></returns>
        public static LayoutEditorPopulationRule[] ToPopulationRules(this LayoutRules[] rules)
        {
            var ruless = new List<LayoutEditorPopulationRule>();
            // A null rules array throws; an empty one gives an empty array.
            foreach(var rule in rules)
            {
                ruless.Add(new LayoutEditorPopulationRule
                           {
                                TypeId=(sbyte)rule.TypeId,
                                TypeIdSpecified = true,
                                MaxNumGroupsSpecified = rule.MaxNumGroupsSpecified,
                                MaxNumGroups = (sbyte)rule.MaxNumGroups,
                                MinNumGroupsSpecified = rule.MinNumGroupsSpecified,
                                MinNumGroups = (sbyte)rule.MinNumGroups,
                                MultiLayoutApplicationSpecified = rule.MultiLayoutApplicationSpecified,
                                MultiLayoutApplication = (LayoutEditorPopulationRuleMultiLayoutApplication)((int)rule.MultiLayoutApplication),
                                AllGroupsSameReplicatesSpecified = rule.AllGroupsSameReplicatesSpecified,
                                AllGroupsSameReplicates = rule.AllGroupsSameReplicates,
                                MatchGroupsInTypeIdSpecified = rule.MatchGroupsInTypeIdSpecified,
                                MatchGroupsInTypeId = rule.MatchGroupsInTypeId,
                                Description = rule.Description,
                                MaxNumReplicatesSpecified = rule.MaxNumReplicatesSpecified,
                                MaxNumReplicates = rule.MaxNumReplicates,
                                MergeGroupsWithTypeSpecified = rule.MergeGroupsWithTypeSpecified,
                                MergeGroupsWithType = rule.MergeGroupsWithType,
                                MinNumReplicatesSpecified = rule.MinNumReplicatesSpecified,
                                MinNumReplicates = rule.MinNumReplicates,
                                NumGroupsSpecified = rule.NumGroupsSpecified,
                                NumGroups = rule.NumGroups,
                                NumReplicatesSpecified = rule.NumReplicatesSpecified,
                                NumReplicates = rule.NumReplicates

                            });
            }
            return ruless.ToArray();
        }

        /// <summary>
        /// Convert from "LayoutEditorPopulationRule" type which is a proper class with "Specified" bools
        /// </summary>
        /// <param name="rules"></param>
        /// <returns></returns>
        public static LayoutRules[] ToLayoutRules(this LayoutEditorPopulationRule[] rules)
        {
            var ruless = new List<LayoutRules>();
            foreach (var rule in rules)
            {
                ruless.Add(new LayoutRules
                           {
                               TypeId = (byte)rule.TypeId,
                               MaxNumGroupsSpecified = rule.MaxNumGroupsSpecified,
                               MaxNumGroups = (byte)rule.MaxNumGroups,
                               MinNumGroupsSpecified = rule.MinNumGroupsSpecified,
                               MinNumGroups = (byte)rule.MinNumGroups,
                               MultiLayoutApplicationSpecified = rule.MultiLayoutApplicationSpecified,
                               MultiLayoutApplication = (LayoutRulesMultiLayoutApplication)((int)rule.MultiLayoutApplication),
                               AllGroupsSameReplicatesSpecified = rule.AllGroupsSameReplicatesSpecified,
                               AllGroupsSameReplicates = rule.AllGroupsSameReplicates,
                               MatchGroupsInTypeIdSpecified = rule.MatchGroupsInTypeIdSpecified,
                               MatchGroupsInTypeId = rule.MatchGroupsInTypeId,
                               Description = rule.Description,
                               MaxNumReplicatesSpecified = rule.MaxNumReplicatesSpecified,
                               MaxNumReplicates = rule.MaxNumReplicates,
                               MergeGroupsWithTypeSpecified = rule.MergeGroupsWithTypeSpecified,
                               MergeGroupsWithType = rule.MergeGroupsWithType,
                               MinNumReplicatesSpecified = rule.MinNumReplicatesSpecified,
                               MinNumReplicates = rule.MinNumReplicates,
                               NumGroupsSpecified = rule.NumGroupsSpecified,
                               NumGroups = rule.NumGroups,
                               NumReplicatesSpecified = rule.NumReplicatesSpecified,
                               NumReplicates = rule.NumReplicates

                           });
            }
            return ruless.ToArray();
        }



        /// <summary>
        /// Create a persistable assayLayouts from a new strongly typed <see cref="NormeRex.Data.Layout.LayoutDetails.Layout"/>
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="rawData"></param>
        /// <param name="fieldData"></param>
        public static assayLayouts GetAssayLayout(this NormeRex.Data.Layout.LayoutDetails.Layout layout, string rawData = "", string fieldData = "")
        {
            object simpleLayout = null;
            // A single layout is stored as the compact text form; a multiple layout cannot be
            // flattened and is stored as a full user layout instead.
            if (!layout.IsMultiple) simpleLayout = new SimpleLayout
                                                {
                                                    Value = ConvertToCsvData(layout),
                                                    RawData = rawData,
                                                    FieldData = fieldData,
                                                    Thumb = "",
                                                    Caption = "Default"
                                                };
            else
            {
                simpleLayout = layout.ToUserLayout(rawData, "Default");
            }
            

            var assayLayouts = new assayLayouts
                               {
                                   Width = (byte)layout.Width,
                                   Height = (byte)layout.Height,
                                   SampleTypes = layout.SampleTypes,
                                   Items = new [] { simpleLayout },
                                   CalibratorIds =
                                           GetCalibratorIdsCsv(layout.SampleTypes),
                                   Rules = new LayoutRules[0]
                               };
            return assayLayouts;
        }

        /// <summary>
        /// Create a persistable assayLayouts from a new strongly typed <see cref="NormeRex.Data.Layout.LayoutDetails.Layout"/>
        /// </summary>
        /// <param name="layout"></param>
        public static assayLayouts GetAssayLayout(this BaseLayout layout, string rawData = "", string fieldData = "")
        {
            // RackLayout is checked first; anything else goes to the plate overload, and a type
            // that is neither arrives as null.
            if (layout is RackLayout) return GetAssayLayout((RackLayout) layout, rawData, fieldData);
            return GetAssayLayout(layout as Layout, rawData, fieldData);
        }

        /// <summary>
        /// Create a persistable assayLayouts from a new strongly typed <see cref="NormeRex.Data.Layout.LayoutDetails.RackLayout"/>
        /// </summary>
        /// <param name="layout"></param>
        public static assayLayouts GetAssayLayout(this RackLayout layout, string rawData = "", string fieldData = "")
        {
            var rackLayout = layout.ToExtendedLayout(rawData, fieldData);
            var assayLayouts = new assayLayouts
            {
                Width = (byte)layout.Width,
                Height = (byte)layout.Height,
                SampleTypes = layout.SampleTypes,
                Items = new object[] { rackLayout  },
                CalibratorIds =
                        GetCalibratorIdsCsv(layout.SampleTypes),
                Rules = new LayoutRules[0],
                Type = assayLayoutsType.Rack
            };
            return assayLayouts;
        }


        /// <summary>
        /// Convenience method to simplify code reading.  
        /// LayoutType may not be specified in which case Plate is implied.  
        /// This method is to cover for unspecified.
        /// </summary>
        /// <param name="layout"></param>
        /// <returns></returns>
        public static LayoutType GetUserLayoutType(this UserLayoutType layout)
        {
            // A layout with no Type written is a plate.
            return layout.TypeSpecified ? layout.Type : LayoutType.Plate;
        }

        /// <summary>
        /// Convenience method to filter a list of layouts into dictionary of a particular type
        /// </summary>
        /// <param name="userLayoutTypes"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Dictionary<UserLayoutType,string> GetUserLayoutsOfTypes(this Dictionary<UserLayoutType, string> userLayoutTypes, LayoutType type)
        {
            // ReSharper disable once UseObjectOrCollectionInitializer
            var r = new Dictionary<UserLayoutType, string>();
            foreach (var ult in userLayoutTypes)
            {
                switch (type)
                {
                    // Plate also takes layouts with no Type written, while Slide and Rack need
                    // Type written explicitly.
                    case LayoutType.Plate:
                        // ReSharper disable once ConvertIfStatementToSwitchStatement
                        if (!ult.Key.TypeSpecified || ult.Key.Type == LayoutType.Plate) r.Add(ult.Key, ult.Value);
                        break;
                    case LayoutType.Slide:
                        if (ult.Key.TypeSpecified)
                            if (ult.Key.Type == LayoutType.Slide) r.Add(ult.Key, ult.Value);
                        break;
                    case LayoutType.Rack:
                        if (ult.Key.TypeSpecified)
                            if (ult.Key.Type == LayoutType.Rack) r.Add(ult.Key, ult.Value);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("type", type, "Value not handled");
                }
            }
            return r;
        }

        /// <summary>
        /// Create a comma separated list of calibrator sample types
        /// </summary>
        /// <param name="sampleTypes"></param>
        /// <returns></returns>
        public static string GetCalibratorIdsCsv(this IEnumerable<SampleType> sampleTypes)
        {
            // Only calibrator sample types are listed, by Id in their input order.
            var sampleTypess = sampleTypes.Where(st => st.IsCalibrator()).Select(st => st.Id);
            return CsvFormatter.ConvertToCsv(sampleTypess);
        }

        /// <summary>
        /// Gets the position count in the layout
        /// </summary>
        /// <param name="assayLayouts"></param>
        /// <returns></returns>
        public static int GetPositionCount(this assayLayouts assayLayouts)
        {
            if (assayLayouts == null) throw new ArgumentNullException("assayLayouts");
            // Both are multiplied as int, so the byte values cannot overflow here; 8 x 12 gives
            // 96.
            return assayLayouts.Width * assayLayouts.Height;
        }

        /// <summary>
        /// Determine if a UserLayout has multiple layouts
        /// </summary>
        /// <param name="userLayout"></param>
        /// <returns></returns>
        public static bool HasMultipleLayouts(this UserLayoutType userLayout)
        {
            // True only when there is no single layout and at least one multi layout; a null
            // MultiLayout with no single layout throws.
            return userLayout.SingleLayoutLight == null && userLayout.MultiLayout.Count() > 0;
        }

        /// <summary>
        /// Convert a user layout
        /// </summary>
        /// <param name="layout"></param>
        /// <returns></returns>
        public static string ConvertToCsvData(this UserLayoutType layout)
        {
            // Rack layouts go through the rack conversion; an unspecified Type is treated as a
            // plate, matching GetUserLayoutType.
            if (layout.TypeSpecified && layout.Type == LayoutType.Rack) return layout.ToLayoutDetailsRack().ConvertToCsvData();
            return layout.ToLayoutDetails().ConvertToCsvData();
        }


        /// <summary>
        /// Convert the layout to a comma separated list of sample types
        /// </summary>
        /// <param name="layout"></param>
        /// <returns></returns>
        public static string ConvertToCsvData(this NormeRex.Data.Layout.LayoutDetails.Layout layout, int zContainerIndex = 0)
        {
            // An index past the end falls back to the first container; a layout with no containers
            // throws from First().
            var container = layout.Containers.ElementAtOrDefault(zContainerIndex) ?? layout.Containers.First();

            // Positions are read in order 0..Width*Height-1, so Positions must hold at least that
            // many entries or the indexer throws; the output is the same "TypeId,Group" pairing
            // that GetUserLayout(assayLayouts, string) parses back.
            var process = Enumerable.Range(0, layout.Width * layout.Height)
                .Select((i)=>container.Positions[i])
                .Select((si) => string.Format("{0},{1}", si.TypeId, si.Group));

            return string.Join(",", process);
        }


        /// <summary>
        /// Convert a rack layout to a comma separated list of sample types
        /// </summary>
        /// <param name="layout"></param>
        /// <returns></returns>
        public static string ConvertToCsvData(this NormeRex.Data.Layout.LayoutDetails.RackLayout layout)
        {
            // Same pairing as the plate form, read straight from the rack's own Positions rather
            // than from a container.
            var process = Enumerable.Range(0, layout.Width * layout.Height)
                .Select((i) => layout.Positions[i])
                .Select((si) => string.Format("{0},{1}", si.TypeId, si.Group));

            return string.Join(",", process);
        }

        #endregion comparers

        



        #region comparers
        /// <summary>
        /// Gets (cached) layout semantic comparer for UserLayoutType
        /// </summary>
        /// <value>
        /// The layout comparer.
        /// </value>
        public static IEqualityComparer<UserLayoutType> LayoutSemanticComparer { get { return Comparer.Value; } }


        /// <summary>
        /// Gets the (cached) layout comparer for Layout classes.
        /// </summary>
        /// <value>
        /// The layout comparer.
        /// </value>
        public static IEqualityComparer<Layout> LayoutComparer { get { return Comparer.Value; } }

        /// <summary>
        /// Compares well container definitions of a layout.  There is also a non-static method (extension) Equals for the Layout class
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool LayoutContainersEqual(NormeRex.Data.Layout.LayoutDetails.Layout x, NormeRex.Data.Layout.LayoutDetails.Layout y)
        {
            // Passing true compares only containers and ignores sample types.
            return Comparer.Value.Equals(x, y, true);
        }

        /// <summary>
        /// Compares well container definitions of a RackLayout.  There is also a non-static method (extension) Equals for the Layout class
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool LayoutContainersEqual(NormeRex.Data.Layout.LayoutDetails.RackLayout x, NormeRex.Data.Layout.LayoutDetails.RackLayout y)
        {
            return Comparer.Value.Equals(x, y, true);
        }

        /// <summary>
        /// Compares well container definitions of a Layout (or RackLayout).  There is also a non-static method (extension) Equals for the Layout class
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool LayoutContainersEqual(NormeRex.Data.Layout.LayoutDetails.BaseLayout x, NormeRex.Data.Layout.LayoutDetails.BaseLayout y)
        {
            // Layouts of different kinds never compare equal.
            if (x is NormeRex.Data.Layout.LayoutDetails.RackLayout && y is NormeRex.Data.Layout.LayoutDetails.RackLayout) return LayoutContainersEqual(x as NormeRex.Data.Layout.LayoutDetails.RackLayout, y as NormeRex.Data.Layout.LayoutDetails.RackLayout);
            if (x is NormeRex.Data.Layout.LayoutDetails.Layout && y is NormeRex.Data.Layout.LayoutDetails.Layout) return LayoutContainersEqual(x as NormeRex.Data.Layout.LayoutDetails.Layout, y as NormeRex.Data.Layout.LayoutDetails.Layout);
            return false;
        }

        /// <summary>
        /// Gets the rack layout comparer.
        /// </summary>
        /// <value>
        /// The rack layout comparer.
        /// </value>
        public static IEqualityComparer<RackLayout> RackLayoutComparer { get { return Comparer.Value; } }

        /// <summary>
        /// Gets the base layout comparer.
        /// </summary>
        /// <value>
        /// The base layout comparer.
        /// </value>
        public static IEqualityComparer<BaseLayout> BaseLayoutComparer { get { return Comparer.Value; } }

        /// <summary>
        /// A user defined class that implements IEqualityComparer&lt;UserLayoutType&gt;
        /// It uses the ToLayoutDetails() extension method on UserLayoutType to convert to a Layout.
        /// It then compares the converted layouts.
        /// </summary>
        private class LayoutEqualityComparer : IEqualityComparer<UserLayoutType>, IEqualityComparer<Layout>, IEqualityComparer<RackLayout>, IEqualityComparer<BaseLayout>
        {
            public bool Equals(UserLayoutType x, UserLayoutType y)
            {
                return Equals(x, y, false);
            }

            public bool Equals(UserLayoutType x, UserLayoutType y, bool containersOnly)
            {
                // Null is never equal here, even to another null, unlike the RackLayout overload
                // where two nulls are equal.
                if (x == null || y == null) return false;
                if (x == y) return true;
                
                // Only layout 0 is converted, so other layouts in a multiple layout do not take
                // part in the comparison.
                var xlay = x.ToLayoutDetails(0);
                var ylay = y.ToLayoutDetails(0);
                
                return Equals(xlay, ylay, containersOnly);
            }

            /// <summary>
            /// The hash is reference based while Equals is by value, so equal layouts can hash
            /// differently; do not use these comparers as dictionary or set keys.
            /// </summary>
            public int GetHashCode(UserLayoutType obj)
            {
                // calculating a repeatable hash would be cumbersome, hopefully not needed
                    return obj.GetHashCode();
            }


            public bool Equals(Layout x, Layout y)
            {
                return Equals(x, y, false);
            }

            public bool Equals(Layout x, Layout y, bool containersOnly)
            {
                if (x == null || y == null) return false;
                if (x == y) return true;
                // Containers are compared by index, so order matters.
                if (x.Containers.Count != y.Containers.Count) return false;

                if (Enumerable.Range(0, x.Containers.Count)
                    .Any(i => !EqualsLayoutContainer(x.Containers[i], y.Containers[i]))) return false;

                if (containersOnly) return true;
                
                // Sample types are matched by Id only, in Id order, so the input order and other
                // fields are ignored.
                if (x.SampleTypes.Count() == y.SampleTypes.Count())
                {
                    List<SampleType> xst = x.SampleTypes.OrderBy(stc => stc.Id).ToList();
                    List<SampleType> yst = y.SampleTypes.OrderBy(stc => stc.Id).ToList();
                    return xst.SequenceEqual(yst, new SampleTypeIdComparer());
                }
                return false;
                
            }

            private static bool EqualsLayoutContainer(Container x, Container y)
            {
                // Positions use their own element equality, in order.
                if (!x.Positions.SequenceEqual(y.Positions)) return false;
                if (x.UseCurveType != y.UseCurveType
                    || x.UseCurveContainer != y.UseCurveContainer) return false;

                return true;
            }

            public int GetHashCode(Layout obj)
            {
                // calculating a repeatable hash would be cumbersome, hopefully not needed
                return obj.GetHashCode();
            }

            public bool Equals(RackLayout x, RackLayout y)
            {
                return Equals(x, y, false);
            }

            public bool Equals(RackLayout x, RackLayout y, bool containersOnly)
            {
                // The reference check comes first, so two nulls are equal here.
                if (x == y) return true;
                if (x == null || y == null) return false;

                // NumPositions is checked before comparing each position, so a count mismatch
                // fails early.
                if (x.NumPositions != y.NumPositions) return false;
                if (!x.Positions.SequenceEqual(y.Positions)) return false;

                if (containersOnly) return true;

                if (x.SampleTypes.Count() == y.SampleTypes.Count())
                {
                    var xst = x.SampleTypes.OrderBy(stc => stc.Id).ToList();
                    var yst = y.SampleTypes.OrderBy(stc => stc.Id).ToList();
                    return xst.SequenceEqual(yst, new SampleTypeIdComparer());
                }
                return false;

            }

            public int GetHashCode(RackLayout obj)
            {
                // calculating a repeatable hash would be cumbersome, hopefully not needed
                return obj.GetHashCode();
            }

            public bool Equals(BaseLayout x, BaseLayout y)
            {
                // Mixed kinds, or either value null, give false.
                if (x is RackLayout && y is RackLayout) return Equals(x as RackLayout, y as RackLayout);
                if (x is Layout && y is Layout) return Equals(x as Layout, y as Layout);
                return false;
            }

            public int GetHashCode(BaseLayout obj)
            {
                // calculating a repeatable hash would be cumbersome, hopefully not needed
                return obj.GetHashCode();
            }
        }

        private class SampleTypeIdComparer : IEqualityComparer<SampleType>
        {
            public bool Equals(SampleType x, SampleType y)
            {
                // Nulls inside the sample type lists throw instead of comparing.
                if (x == null) throw new ArgumentNullException("x");
                if (y == null) throw new ArgumentNullException("y");
                return x.Id == y.Id;
            }

            public int GetHashCode(SampleType obj)
            {
                if (obj == null) throw new ArgumentNullException("obj");
                return obj.Id.GetHashCode();
            }
        }


        #endregion

        /// <summary>
        /// No stored layout, for a run whose layout is held as text (Data): the hub reads a stored layout first and
        /// parses Data only without one (as its own writer leaves it, UserLayoutTypeHolder.Value).
        /// </summary>
        public static UserLayoutType Empty => null;
    }
}
