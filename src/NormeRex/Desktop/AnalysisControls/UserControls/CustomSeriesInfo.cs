/*
 * Groups renderable series and their appearances under one named legend entry, with one IsVisible
 * flag for the whole group. AddSeries takes the group's visibility from the first series added and
 * then makes every added series follow it. Setting IsVisible raises PropertyChanged, copies the
 * flag to every series in the group, then raises VisibilityChanged. Every property setter raises
 * PropertyChanged, even when the value is the same.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using SciChart.Charting.Visuals.RenderableSeries;

namespace NormeRex.Desktop.AnalysisControls.UserControls
{
    public class CustomSeriesInfo : INotifyPropertyChanged
    {
        private string name;
        private ObservableCollection<AppearanceWrapper> appearanceCollection;
        private ObservableCollection<BaseRenderableSeries> seriesInfoCollection;
        private bool hideInLegend;
        /// <summary>
        /// Starts true, so an empty group counts as visible until its first series is added.
        /// </summary>
        private bool isVisible = true;

        /// <summary>
        /// Carries no arguments. It is raised after the series have been updated, on every
        /// IsVisible set.
        /// </summary>
        public event Action VisibilityChanged;

        /// <summary>No legend entry: a series built with it is drawn without one (the builders skip a null entry).</summary>
        public static CustomSeriesInfo Empty => null;

        public CustomSeriesInfo(string name)
        {
            this.Name = name;
            this.seriesInfoCollection = new ObservableCollection<BaseRenderableSeries>();
            this.appearanceCollection = new ObservableCollection<AppearanceWrapper>();
        }

        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
                this.OnPropertyChanged(nameof(this.Name));
            }
        }

        public ObservableCollection<AppearanceWrapper> AppearanceCollection
        {
            get
            {
                return this.appearanceCollection;
            }

            set
            {
                this.appearanceCollection = value;
                this.OnPropertyChanged(nameof(this.AppearanceCollection));
            }
        }

        public ObservableCollection<BaseRenderableSeries> SeriesInfoCollection
        {
            get
            {
                return this.seriesInfoCollection;
            }

            set
            {
                this.seriesInfoCollection = value;
                this.OnPropertyChanged(nameof(this.SeriesInfoCollection));
            }
        }

        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }

            // PropertyChanged handlers run before the series are updated, so during that
            // notification the series may still show the old visibility.
            set
            {
                this.isVisible = value;
                this.OnPropertyChanged(nameof(this.IsVisible));
                this.ChangeVisibilityOfAllSeries();
            }
        }

        public bool HideInLegend
        {
            get
            {
                return this.hideInLegend;
            }

            set
            {
                this.hideInLegend = value;
                this.OnPropertyChanged(nameof(this.HideInLegend));
            }
        }

        private void OnVisibilityChanged()
        {
            this.VisibilityChanged?.Invoke();
        }

        /// <summary>
        /// Each series and its appearance are added together, so the two collections line up by
        /// index if only this method adds to them. For example, if the first series is hidden, the
        /// group becomes hidden; a visible second series is then hidden as well. A null series
        /// throws.
        /// </summary>
        public void AddSeries(BaseRenderableSeries series, AppearanceWrapper appearance)
        {
            if (!this.SeriesInfoCollection.Any())
            {
                this.IsVisible = series.IsVisible;
            }

            this.SeriesInfoCollection.Add(series);
            series.IsVisible = this.IsVisible;

            this.AppearanceCollection.Add(appearance);
        }

        /// <summary>
        /// Iterates whichever collection the field holds at that moment. Series in a collection
        /// assigned through the setter keep their own visibility until the next IsVisible set.
        /// </summary>
        private void ChangeVisibilityOfAllSeries()
        {
            foreach (var series in this.seriesInfoCollection)
            {
                series.IsVisible = this.IsVisible;
            }

            this.OnVisibilityChanged();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
