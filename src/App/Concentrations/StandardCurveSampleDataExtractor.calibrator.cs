/*
 * Builds the sample groups of a standard curve for one container and fills their replicate
 * readings. AddStandardGroups takes standard wells, from this container or from the one its
 * UseCurveContainer points to, and gives each its concentration. AddZeroGroups and
 * AddUsedSampleGroups add zero-type wells and other used wells with concentration 0.
 * ProcessSamples, an override of the base processor, then fills replicates from the input matrix
 * for the groups already in SampleData, so the Add methods must be called before it.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.SampleData;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.TransformDataCaching;
using NormeRex.Data.Pmc;

namespace App.Concentrations
{
    internal class StandardCurveGroupBuilder : TransformProcessorBase
    {
        /// <summary>
        /// Indexed by standard group number minus one in GetConcentrationFor.
        /// </summary>
        private readonly double[] _concentrations;
        private readonly int zContainerIndex;

        public StandardCurveGroupBuilder(double[] concentrations, IProcessorData data, int measurementIndex, int zContainerIndex)
            : base(data, measurementIndex)
        {
            this._concentrations = concentrations;
            this.zContainerIndex = zContainerIndex;
        }
        private double[] Concentrations { get { return _concentrations; } }
        private int ZContainerIndex { get { return zContainerIndex; }}
        /// <summary>
        /// Null if the transform settings are of another type, in which case every member that
        /// reads it throws.
        /// </summary>
        private StandardCurveFitSettings StandardCurveFitSettings { get { return this.Transform.Settings.Item as StandardCurveFitSettings; } }
        public void AddStandardGroups()
        {
            var layoutList = this.GetStandardArray();
            for (int i = 0; i < layoutList.Length; i++)
            {
                var currentLayout = layoutList[i];
                double layoutConcentration = GetConcentrationFor(currentLayout);
                this.SampleData.Add(new SampleGroupInfo(layoutConcentration, currentLayout, new List<SampleReplicateInfo>()));
            }
        }
        public void AddZeroGroups()
        {
            if (!StandardCurveFitSettings.ZeroTypeSpecified)
                return;                
            // Without an explicit zero group, group 1 is taken.
            var blankGroupIndex = (StandardCurveFitSettings.ZeroGroupSpecified) ? StandardCurveFitSettings.ZeroGroup : 1;
            var zeroConcentrationGroups = from c in GetLayoutSamples(ZContainerIndex)
                                          where c.TypeId == StandardCurveFitSettings.ZeroType
                                             && c.Group == blankGroupIndex
                                          select c;

            foreach(var layout in zeroConcentrationGroups.ToList())
                this.SampleData.Add(new SampleGroupInfo(0, layout, new List<SampleReplicateInfo>()));
        }

        public void AddUsedSampleGroups()
        {                        
            var usedSampleGroups = GetLayoutSamples(ZContainerIndex).Where(IsAppliedSpanScheme);

            foreach (var layout in usedSampleGroups.ToList())
                this.SampleData.Add(new SampleGroupInfo(0, layout, new List<SampleReplicateInfo>()));
        }

        protected override void ProcessSamples()
        {            
            Container zBacholdReplicate = this.Layout.GetCorrespondingContainer(this.ZContainerIndex);
            // A UseCurveContainer of 0 selects the pass over all containers; null or any other
            // value fills replicates from this container's own input matrix, using the container
            // found here.
            if (zBacholdReplicate.UseCurveContainer.HasValue && zBacholdReplicate.UseCurveContainer.Value == 0)
                this.SaveBaseStandardCurveWells();
            else
                this.SaveOtherStandardCurveWells(zBacholdReplicate);
        }
        private void SaveBaseStandardCurveWells()
        {            
            // Each container's input matrix is read once and applied to every group in SampleData.
            for (int wholeScheamContainerIndex = 0; wholeScheamContainerIndex < this.Containers.Count; wholeScheamContainerIndex++)
            {                
                Container currentContainer = this.Layout.GetCorrespondingContainer(wholeScheamContainerIndex);
                Container currentContainerToUsed = this.Layout.GetCorrespondingContainer(wholeScheamContainerIndex);

                if (currentContainerToUsed.UseCurveContainer == currentContainer.UseCurveContainer)
                {
                    Matrix1D<double> resultA510 = this.GetInputMatrix(wholeScheamContainerIndex);
                    foreach (var item in SampleData)
                        FillReplicates(item, currentContainer, wholeScheamContainerIndex, resultA510);
                }
            }
        }      
        private void SaveOtherStandardCurveWells(Container applyContainer)
        {
            Matrix1D<double> resultA510 = this.GetInputMatrix(ZContainerIndex);
            SampleData.ForEach(c => FillReplicates(c, applyContainer, ZContainerIndex, resultA510));
        }        
        private SampleInfo[] GetStandardArray()
        {
            Container bchildCorrespondContainer = this.Layout.GetCorrespondingContainer(this.ZContainerIndex);
            IEnumerable<SampleInfo> baseData;
            // UseCurveContainer is 1-based here: a value of 2 takes standards from container index
            // 1, while null or 0 keeps this container.
            if (bchildCorrespondContainer.UseCurveContainer.HasValue && bchildCorrespondContainer.UseCurveContainer.Value > 0)
                baseData = GetLayoutSamples(bchildCorrespondContainer.UseCurveContainer.Value - 1);
            else
                baseData = GetLayoutSamples(ZContainerIndex);
            return baseData.Where(IsSameCurverFitApplied).ToArray();
        }

        private double GetConcentrationFor(SampleInfo layout)
        {
            if (layout.TypeId != StandardCurveFitSettings.StandardType)
                return 0;
            // Groups are 1-based, so a standard in group 3 gets Concentrations[2]; every other
            // type gets 0.
            return Concentrations[layout.Group - 1];
        }

        
        /// <summary>
        /// Picks used wells that are neither standards nor zeros, keeping them apart from the wells
        /// the other two Add methods select by type.
        /// </summary>
        private bool IsAppliedSpanScheme(SampleInfo layoutItem)
        {
            if (layoutItem.TypeId != StandardCurveFitSettings.StandardType
                && layoutItem.TypeId != StandardCurveFitSettings.ZeroType
                && layoutItem.IsUsed)
                return true ;
            return false;
        }
        private bool IsSameCurverFitApplied(SampleInfo layoutItem)
        {
            return (layoutItem.TypeId == StandardCurveFitSettings.StandardType);
        }
    }
}
