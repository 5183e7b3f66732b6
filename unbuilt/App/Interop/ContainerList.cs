/*
 * Backs a reorderable list of container items and handles drag-and-drop reordering inside it
 * through the GongSolutions drop target interface. A drop moves the item, renumbers every item's
 * image index to its new position, then raises ContainerMoved. Curve choices live in a static
 * collection on ContainerListItem shared by all items. UpdateCurves rebuilds that collection and
 * sets ShowCurves, and ApplyCurveVisibility then pushes the flag to the items, so it belongs after
 * UpdateCurves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Collections.ObjectModel;
using GongSolutions.Wpf.DragDrop;

using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

namespace App.Interop
{
    internal class ContainerList : IDropTarget
    {
        /// <summary>
        /// Raised after a drop with the source index and the index the item ended at.
        /// </summary>
        public event EventHandler<IndexChangedEventArgs> ContainerMoved;

        private readonly ObservableCollection<ContainerListItem> _ContainersCollection;
        private bool _ShowCurves;
        private float _ContainersListColumnWidth;

        public ContainerList()
        {
            _ContainersCollection = new ObservableCollection<ContainerListItem>();
        }

        public ObservableCollection<ContainerListItem> ContainersCollection
        { 
            get
            {
                return _ContainersCollection;
            }
        }

        /// <summary>
        /// Only a dragged ContainerListItem gets the insert marker and a move effect; for other
        /// data nothing is set here.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            if (dropInfo.Data as ContainerListItem != null)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                dropInfo.Effects = System.Windows.DragDropEffects.Move;
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            // InsertIndex counts slots before the dragged item is taken out, so a downward drag
            // lands one lower once it is removed: item 1 dropped at slot 4 moves to index 3, while
            // item 4 dropped at slot 1 goes to 1.
            int _DragIndex = dropInfo.DragInfo.SourceIndex;
            int _DropIndex = _DragIndex < dropInfo.InsertIndex ? dropInfo.InsertIndex - 1 : dropInfo.InsertIndex;

            ContainersCollection.Move(_DragIndex, _DropIndex);
            // Keeps each item's ContainerIndex equal to its list position, which would otherwise
            // still describe the order before the drop.
            for (int i = 0; i < ContainersCollection.Count; i++)
            {
                ContainersCollection[i].Image.ContainerIndex = i;
            }

            if (this.ContainerMoved != null)
            {
                this.ContainerMoved(this, new IndexChangedEventArgs(_DragIndex, _DropIndex));
            }
        }

        public void AddContainer(ContainerListItem container)
        {
            _ContainersCollection.Add(container);
        }
        
        public void RemoveContainerAt(int index)
        {
            _ContainersCollection.RemoveAt(index);
        }

        public int GetContainerCount()
        {
            return _ContainersCollection.Count;
        }

        public void ClearContainers()
        {
            _ContainersCollection.Clear();
        }

        public ContainerListItem GetContainer(int index)
        {
            return _ContainersCollection[index];
        }

        /// <summary>
        /// Each sample type whose inherent type is Sample adds one entry for group 0 plus one per
        /// group, so a groupCount of 2 adds groups 0, 1 and 2. ShowCurves ends true only if such a
        /// type was found; empty input leaves the list empty and the flag false.
        /// </summary>
        public void UpdateCurves(IEnumerable<SampleType> SampleTypeCollection, int groupCount)
        {
            ContainerListItem.CurvesCollection.Clear();

            this.ShowCurves = false;

            foreach (SampleType sampleType in SampleTypeCollection)
            {
                if (sampleType.GetSampleTypeInherentTypeOrDefault() == InherentType.Sample)
                {
                    this.ShowCurves = true;

                    ContainerListItem.CurvesCollection.Add(new CurveEntry(sampleType, 0));

                    for (int e = 0; e < groupCount; e++)
                    {
                        ContainerListItem.CurvesCollection.Add(new CurveEntry(sampleType, e + 1));
                    }
                }
            }
            
        }

        public void ApplyCurveVisibility()
        {
            ContainerListItem.IsCurveVisible = this.ShowCurves;

            foreach (ContainerListItem container in this.ContainersCollection)
            {
                container.SetVisibility(this.ShowCurves);
            }
        }

        public bool ShowCurves
        {
            get
            {
                return _ShowCurves;
            }
            private set 
            {
                _ShowCurves = value;
            }
        }

        public float ContainersListColumnWidth
        {
            get
            {
                return _ContainersListColumnWidth;
            }
            set
            {
                _ContainersListColumnWidth = value;
            }
        }

        /// <summary>
        /// Returns the position in the shared curve list of the first entry matching the
        /// container's curve type and curve container, or null when the list is null, empty or has
        /// no match.
        /// </summary>
        public int? FindCurveIndex(Container container)
        {
            int? Index = null;

            int? UseCurveType = container.UseCurveType;
            int? UseCurveContainer = container.UseCurveContainer;

            if (ContainerListItem.CurvesCollection != null)
            {
                if (ContainerListItem.CurvesCollection.Count > 0)
                {
                    CurveEntry curveObject = ContainerListItem.CurvesCollection.FirstOrDefault(c => c.IsCurveEqual(UseCurveType, UseCurveContainer));
                    if (curveObject != null)
                    {
                        Index = ContainerListItem.CurvesCollection.IndexOf(curveObject);
                    }
                }
            }

            return Index;
        }
    }
}
