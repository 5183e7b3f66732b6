/*
 * Holds one named tag value together with the series and annotations it groups, and raises change
 * notifications when its name or visibility is set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.Visuals.Annotations;

namespace NormeRex.Desktop.AnalysisControls.Tags
{
    public class TagValue : INotifyPropertyChanged
    {
        private string _Name;
        private bool _IsVisible;

        /// <summary>
        /// Both lists are created once and exposed directly, so callers such as TagKey.AddValue add
        /// to them in place. These additions raise no notification.
        /// </summary>
        private readonly List<BaseRenderableSeries> _Series = new List<BaseRenderableSeries>();
        private readonly List<AnnotationBase> _Annotations = new List<AnnotationBase>();

        public TagValue(string name)
        {
            Name = name;
        }

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public bool IsVisible
        {
            get
            {
                return _IsVisible;
            }
            set
            {
                // Every set raises PropertyChanged, even when the value does not change, and
                // TagKey.AddValue sets it on each merge.
                _IsVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public List<BaseRenderableSeries> Series => _Series;

        public List<AnnotationBase> Annotations => _Annotations;

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name when it is omitted, while the setters pass it
        /// explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
