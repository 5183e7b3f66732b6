/*
 * Holds the marker and line styling for one series and reports each change to bound views. Every
 * setter stores its value and raises PropertyChanged with the property's name, even when the value
 * is unchanged. The calculated curve builder reads the line settings to set the stroke colour,
 * width and dash pattern.
 */
using System.Windows.Media;
using Marker = NormeRex.Data.Xml.Marker;
using SciChart.Charting.Visuals.RenderableSeries;
using System.ComponentModel;

namespace NormeRex.Desktop.AnalysisControls
{
    public class AppearanceWrapper : INotifyPropertyChanged
    {
        private Marker markerType;
        private double markerSize;
        private Color markerColor;
        private bool lineShow;
        private Color lineColor;
        private int lineWidth;
        private double[] lineDashArray;

        public AppearanceWrapper()
        {

        }

        public Marker MarkerType
        {
            get { return markerType; }
            set
            {
                markerType = value;
                OnPropertyChanged("MarkerType");
            }
        }

        public double MarkerSize
        {
            get { return markerSize; }
            set
            {
                markerSize = value;
                OnPropertyChanged("MarkerSize");
            }
        }

        public Color MarkerColor
        {
            get { return markerColor; }
            set
            {
                markerColor = value;
                OnPropertyChanged("MarkerColor");
            }
        }

        public bool LineShow
        {
            get { return lineShow; }
            set
            {
                lineShow = value;
                OnPropertyChanged("LineShow");
            }
        }

        public Color LineColor
        {
            get { return lineColor; }
            set
            {
                lineColor = value;
                OnPropertyChanged("LineColor");
            }
        }

        /// <summary>
        /// Used as the stroke thickness only while LineShow is true.
        /// </summary>
        public int LineWidth
        {
            get { return lineWidth; }
            set
            {
                lineWidth = value;
                OnPropertyChanged("LineWidth");
            }
        }

        public double[] LineDashArray
        {
            get { return lineDashArray; }
            set
            {
                // The array reference is stored as given, so later changes to its elements are not
                // announced.
                lineDashArray = value;
                OnPropertyChanged("LineDashArray");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass names explicitly; the attribute fills in the caller's name only when
        /// none is given. With no subscribers, the null-conditional call does nothing.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
