// Stand-in for the COM classes Template, PlateLayout, WellTypeGroup, SequenceStep, WellTypesManager, WellTypes and WellType
// of the legacy instrument software's type library TEMPLATESLib (no COM here): plain in-memory objects. It compiles into the
// library (not into a stubs project), because it implements the type library's interfaces ITemplate, PlateLayouts,
// IPlateLayout and SequenceSteps, whose one copy stands elsewhere in the library; ISequenceStep, IWellTypes and
// IWellType, which the library declares nowhere else, are declared here. Indexes are 1-based, as the COM collections' are.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TEMPLATESLib
{
    /// <summary>
    /// A plate template: its size, its plate layouts, the sequence steps reading them, the layouts to read they give and
    /// the well types selected for it.
    /// </summary>
    public class Template : ITemplate
    {
        private readonly PlateLayoutsClass plateLayouts = new PlateLayoutsClass();
        private readonly SequenceStepsClass sequenceSteps = new SequenceStepsClass();
        private readonly PlateLayoutsClass plateLayoutsToRead = new PlateLayoutsClass();
        private readonly List<string> sampleIds = new List<string>();

        public Template()
        {
            plateLayouts.Template = this;
            plateLayoutsToRead.Template = this;
        }

        public string Name { get; set; }

        public bool IsMultiplePlate { get; set; }

        public bool AllowNonContiguousGroups { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public object SelectedWellTypes { get; set; }

        public object WellTypesManager { get; set; }

        public PlateLayouts PlateLayouts
        {
            get { return plateLayouts; }
        }

        public object PlateLayoutsToRead
        {
            get { return plateLayoutsToRead; }
        }

        public SequenceSteps SequenceSteps
        {
            get { return sequenceSteps; }
        }

        public int NumWells
        {
            get { return Width * Height; }
        }

        [IndexerName("SampleIDByNum")]
        public string this[int lSampleIDNum]
        {
            get { return sampleIds[lSampleIDNum - 1]; }
            set
            {
                while (sampleIds.Count < lSampleIDNum)
                {
                    sampleIds.Add(null);
                }
                sampleIds[lSampleIDNum - 1] = value;
            }
        }

        public int NumSampleIDs
        {
            get { return sampleIds.Count; }
        }

        public void Initialise(int lNumPlateLayouts)
        {
            plateLayouts.Clear();
            sequenceSteps.Clear();
            plateLayoutsToRead.Clear();
        }

        public int CheckWellTypes(out int lBadPos)
        {
            var selected = new HashSet<int>(((SelectedWellTypes as IEnumerable) ?? new object[0]).Cast<object>().Select(Convert.ToInt32));
            foreach (PlateLayout plateLayout in plateLayouts)
            {
                for (int position = 1; position <= plateLayout.Count; position++)
                {
                    int wellType = plateLayout.get_DetailWellType(position);
                    if (!Enum.IsDefined(typeof(DAZ_IWELLTYPE), wellType))
                    {
                        lBadPos = position;
                        return 2;
                    }
                    if (!selected.Contains(wellType))
                    {
                        lBadPos = position;
                        return 1;
                    }
                }
            }
            lBadPos = 0;
            return 0;
        }

        public int SetupPlateLayoutsToReadSimple()
        {
            plateLayoutsToRead.Clear();
            foreach (SequenceStep step in sequenceSteps)
            {
                for (int repeat = 0; repeat < step.RepeatCount; repeat++)
                {
                    foreach (object index in (IEnumerable)step.PlateLayoutIndexes ?? new object[0])
                    {
                        plateLayoutsToRead.AddItem(plateLayouts.Item(index));
                    }
                }
            }
            return 0;
        }

        public void TruncatePlateLayoutsToRead(int lNumMicroplates)
        {
            plateLayoutsToRead.Truncate(lNumMicroplates);
        }

        /// <summary>
        /// The layouts to read are repeated in their order until there are as many as asked.
        /// </summary>
        public void ExtendPlateLayoutsToRead(int lNumMicroplates)
        {
            int count = plateLayoutsToRead.Count;
            for (int index = 0; count > 0 && plateLayoutsToRead.Count < lNumMicroplates; index++)
            {
                plateLayoutsToRead.AddItem(plateLayoutsToRead.Item(index % count + 1));
            }
        }

        // Members the Manta2 automation calls
        private readonly List<Tuple<int, int>> sampleIdGroups = new List<Tuple<int, int>>();

        /// <summary>
        /// Whether readings were made with the template (the automation resets it before its data are loaded).
        /// </summary>
        public bool ReadingsMade { get; set; }

        /// <summary>
        /// The default layouts to read of the sequence steps given (this template's): as SetupPlateLayoutsToReadSimple; the
        /// number of plates they give comes back, no other template is made.
        /// </summary>
        public int SetupDefaultPlateLayoutsToRead(object pSequenceSteps, out object plateNumber, out object fabricatedTemplate)
        {
            int result = SetupPlateLayoutsToReadSimple();
            plateNumber = plateLayoutsToRead.Count;
            fabricatedTemplate = null;
            return result;
        }

        /// <summary>
        /// One empty sample ID for each group of the unknown well types (by the well types manager's inherent type) on the
        /// layouts to read, numbered on from plate to plate.
        /// </summary>
        public void DefaultSampleIDs()
        {
            sampleIds.Clear();
            sampleIdGroups.Clear();
            var wellTypes = (WellTypesManager as WellTypesManager)?.WellTypes;
            foreach (int wellType in ((SelectedWellTypes as IEnumerable) ?? new object[0]).Cast<object>().Select(Convert.ToInt32))
            {
                var type = wellTypes?.GetByIndex(wellType) as WellType;
                if (type == null || type.InherentWellType != DAZ_IWELLTYPE.DAZ_IWELLTYPE_UNKNOWN)
                {
                    continue;
                }
                int groups = plateLayoutsToRead.Cast<IPlateLayout>().Sum(plateLayout => plateLayout[wellType]);
                for (int group = 1; group <= groups; group++)
                {
                    sampleIds.Add("");
                    sampleIdGroups.Add(Tuple.Create(wellType, group));
                }
            }
        }

        /// <summary>
        /// The sample ID of a group of a well type (groups numbered on from plate to plate); empty when it has none.
        /// </summary>
        public string get_SampleIDByGroup(int lWellType, int lGroup)
        {
            int index = sampleIdGroups.IndexOf(Tuple.Create(lWellType, lGroup));
            return index >= 0 && index < sampleIds.Count ? sampleIds[index] ?? "" : "";
        }
    }

    /// <summary>
    /// The plate layouts of a template, in the order they were added.
    /// </summary>
    public class PlateLayoutsClass : PlateLayouts
    {
        private readonly List<object> items = new List<object>();

        public object Item(object ElementNo)
        {
            return items[Convert.ToInt32(ElementNo) - 1];
        }

        public int Count
        {
            get { return items.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public object Template { get; set; }

        public void AddItem(object pItem)
        {
            items.Add(pItem);
            var plateLayout = pItem as PlateLayout;
            if (plateLayout != null && plateLayout.Template == null)
            {
                plateLayout.Template = Template;
            }
        }

        internal void Clear()
        {
            items.Clear();
        }

        internal void Truncate(int count)
        {
            if (items.Count > count)
            {
                items.RemoveRange(count, items.Count - count);
            }
        }
    }

    /// <summary>
    /// One plate layout: a well type group (its well type and group) for each position, in position order. A position
    /// of group 0 (excluded) is not used.
    /// </summary>
    public class PlateLayout : IPlateLayout
    {
        private readonly List<WellTypeGroup> wells = new List<WellTypeGroup>();

        public object Add()
        {
            var wellTypeGroup = new WellTypeGroup();
            wells.Add(wellTypeGroup);
            return wellTypeGroup;
        }

        public int Count
        {
            get { return wells.Count; }
        }

        /// <summary>
        /// The number of groups of the well type.
        /// </summary>
        [IndexerName("DetailGroupsOfWellType")]
        public int this[int lWellTypeIndex]
        {
            get { return wells.Where(w => w.WellGroup != 0 && w.WellType == lWellTypeIndex).Select(w => w.WellGroup).Distinct().Count(); }
        }

        public int get_DetailLowestGroupNumOfType(int lWellTypeIndex)
        {
            return wells.Where(w => w.WellGroup != 0 && w.WellType == lWellTypeIndex).Select(w => w.WellGroup).DefaultIfEmpty(0).Min();
        }

        public bool get_DetailWellIsUsed(int lWellIndex)
        {
            return wells[lWellIndex - 1].WellGroup != 0;
        }

        public int DetailUsedWells
        {
            get { return wells.Count(w => w.WellGroup != 0); }
        }

        public int get_DetailWellType(int lWellIndex)
        {
            return wells[lWellIndex - 1].WellType;
        }

        public int get_DetailWellGroup(int lWellIndex)
        {
            return wells[lWellIndex - 1].WellGroup;
        }

        // Members the Manta2 automation calls

        /// <summary>
        /// The template the layout belongs to (set when it is added to the template's layouts).
        /// </summary>
        public object Template { get; set; }

        /// <summary>
        /// The groups used on the layout (a well type and group number each), in the order of their first position.
        /// </summary>
        private List<WellTypeGroup> Groups
        {
            get
            {
                return wells.Where(w => w.WellGroup != 0).GroupBy(w => Tuple.Create(w.WellType, w.WellGroup))
                    .Select(g => g.First()).ToList();
            }
        }

        public int DetailNumGroups
        {
            get { return Groups.Count; }
        }

        public int get_DetailGroupNumber(int lGroupIndex)
        {
            return Groups[lGroupIndex - 1].WellGroup;
        }

        public int get_DetailGroupType(int lGroupIndex)
        {
            return Groups[lGroupIndex - 1].WellType;
        }

        public IEnumerator GetEnumerator()
        {
            return wells.GetEnumerator();
        }
    }

    /// <summary>
    /// The well type and group of one position of a plate layout.
    /// </summary>
    public class WellTypeGroup
    {
        public int WellGroup { get; set; }

        public int WellType { get; set; }
    }

    /// <summary>
    /// One step of a template's sequence: the plate layouts it reads (their 1-based indexes) and how often.
    /// </summary>
    public class SequenceStep : ISequenceStep
    {
        public object PlateLayoutIndexes { get; set; }

        public int RepeatCount { get; set; }
    }

    /// <summary>
    /// The sequence steps of a template, in order.
    /// </summary>
    public class SequenceStepsClass : SequenceSteps, IEnumerable
    {
        private readonly List<SequenceStep> steps = new List<SequenceStep>();

        public object Add()
        {
            var step = new SequenceStep();
            steps.Add(step);
            return step;
        }

        public int Count
        {
            get { return steps.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return steps.GetEnumerator();
        }

        internal void Clear()
        {
            steps.Clear();
        }
    }

    /// <summary>
    /// The well types a template uses; the legacy software's manager of them is not here, so it holds none until they are
    /// added to its WellTypes.
    /// </summary>
    public class WellTypesManager
    {
        // Members the Manta2 automation calls
        private readonly WellTypes wellTypes = new WellTypes();

        public WellTypes WellTypes
        {
            get { return wellTypes; }
        }

        /// <summary>
        /// The name of the well type of the (global) index.
        /// </summary>
        [IndexerName("WellTypeName")]
        public string this[int lWellTypeIndex]
        {
            get { return ((WellType)wellTypes.GetByIndex(lWellTypeIndex)).Name; }
        }
    }

    /// <summary>
    /// A sequence step: the plate layouts it reads (their 1-based indexes) and how often.
    /// </summary>
    public interface ISequenceStep
    {
        object PlateLayoutIndexes { get; set; }

        int RepeatCount { get; set; }
    }

    /// <summary>
    /// A well type: its (global) index, name, colour (an OLE colour), inherent type and population number.
    /// </summary>
    public interface IWellType
    {
        int Index { get; }

        string Name { get; }

        uint BackgroundColour { get; }

        DAZ_IWELLTYPE InherentWellType { get; }

        int PopulationNum { get; }
    }

    /// <summary>
    /// The well types of a well types manager: by their 1-based position (Item) or their (global) index (GetByIndex).
    /// </summary>
    public interface IWellTypes : IEnumerable
    {
        int Count { get; }

        object Item(object ElementNo);

        object GetByIndex(int lIndex);
    }

    /// <summary>
    /// One well type.
    /// </summary>
    public class WellType : IWellType
    {
        public int Index { get; set; }

        public string Name { get; set; }

        public uint BackgroundColour { get; set; }

        public DAZ_IWELLTYPE InherentWellType { get; set; }

        public int PopulationNum { get; set; }
    }

    /// <summary>
    /// The well types of a manager, in the order they were added; an index no well type has gives none (null).
    /// </summary>
    public class WellTypes : IWellTypes
    {
        private readonly List<WellType> items = new List<WellType>();

        public int Count
        {
            get { return items.Count; }
        }

        public object Item(object ElementNo)
        {
            return items[Convert.ToInt32(ElementNo) - 1];
        }

        public object GetByIndex(int lIndex)
        {
            return items.FirstOrDefault(wellType => wellType.Index == lIndex);
        }

        public void AddItem(object pItem)
        {
            items.Add((WellType)pItem);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
