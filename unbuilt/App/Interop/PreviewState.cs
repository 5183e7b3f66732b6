/*
 * Holds the inputs for a fill preview and the sample data needed to undo it. Callers set the
 * positions, sample type and settings, and only BuildSampleInfos reads them, passing them to
 * GridMath.BuildSampleMap for one container of a layout. SetSampleInfos stores a list of earlier
 * sample infos, and ApplySampleInfos writes that list back into a container's positions, index by
 * index.
 */
using System.Collections.Generic;


using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

namespace App.Interop
{
    internal class PreviewState
    {
        private List<SampleInfo> _OldPreviewSampleInfos;
        private int _FirstPosition;
        private int _SecondPosition;
        private FillOptions _Settings;
        private SampleType _SampleType;
        private bool _IsPreview;
        private Dictionary<int, SampleInfo> _NewPreviewSampleInfos;
        private Dictionary<int, SampleInfo> _OldPreviewSampleInfosDictionary;
        private ToggleState _GridMode;

        public PreviewState()
        {
        }

        /// <summary>
        /// Write-only from outside, as are SecondPosition and SampleType; only BuildSampleInfos
        /// reads them.
        /// </summary>
        public int FirstPosition
        {
            private get
            {
                return _FirstPosition;
            }
            set
            {
                _FirstPosition = value;
            }
        }

        public int SecondPosition
        {
            private get
            {
                return _SecondPosition;
            }
            set
            {
                _SecondPosition = value;
            }
        }

        public FillOptions Settings
        {
            get
            {
                return _Settings;
            }
            set
            {
                _Settings = value;
            }
        }

        public SampleType SampleType
        {
            private get
            {
                return _SampleType;
            }
            set
            {
                _SampleType = value;
            }
        }

        public bool IsPreview
        {
            get
            {
                return _IsPreview;
            }
            set
            {
                _IsPreview = value;
            }
        }

        public Dictionary<int, SampleInfo> NewPreviewSampleInfos
        {
            get
            {
                return _NewPreviewSampleInfos;
            }
            set
            {
                _NewPreviewSampleInfos = value;
            }
        }

        /// <summary>
        /// Backed by a dictionary field separate from the list given to SetSampleInfos;
        /// ApplySampleInfos uses the list, not this dictionary.
        /// </summary>
        public Dictionary<int, SampleInfo> OldPreviewSampleInfos
        {
            get
            {
                return _OldPreviewSampleInfosDictionary;
            }
            set
            {
                _OldPreviewSampleInfosDictionary = value;
            }
        }

        public ToggleState GridMode
        {
            get
            {
                return _GridMode;
            }
            set
            {
                _GridMode = value;
            }
        }

        public Dictionary<int, SampleInfo> BuildSampleInfos(Layout l, int gridItemIndex)
        {
            return GridMath.BuildSampleMap(l, gridItemIndex, this.SampleType, this.FirstPosition, this.SecondPosition, this.Settings);
        }

        public void SetSampleInfos(List<SampleInfo> newCorrectPlateOldSampleInfoValues)
        {
            this._OldPreviewSampleInfos = newCorrectPlateOldSampleInfoValues;
        }

        /// <summary>
        /// Position i gets list entry i, so the stored list needs at least as many entries as the
        /// container has positions, or the List indexer throws ArgumentOutOfRangeException. If
        /// SetSampleInfos was never called, the null list throws as soon as the container has a
        /// position.
        /// </summary>
        public void ApplySampleInfos(Layout PreviewLayout, int gridItemIndex)
        {
            for (int i = 0; i < PreviewLayout.Containers[gridItemIndex].Positions.Count; i++)
            {
                PreviewLayout.Containers[gridItemIndex].Positions[i] = this._OldPreviewSampleInfos[i];
            }
        }
    }
}
