// Stand-in for the COM classes Template, PlateLayout, WellTypeGroup, SequenceStep and WellTypesManager of the legacy
// instrument software's type library TEMPLATESLib (no COM here): plain in-memory objects. It compiles into the library
// (not into a stubs project), because it implements the type library's interfaces ITemplate, PlateLayouts, IPlateLayout
// and SequenceSteps, whose one copy stands in the parts (230). Indexes are 1-based, as the COM collections' are.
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
    public class SequenceStep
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
    /// The well types a template uses; the legacy software's manager of them is not here, so it holds none.
    /// </summary>
    public class WellTypesManager
    {
    }
}
