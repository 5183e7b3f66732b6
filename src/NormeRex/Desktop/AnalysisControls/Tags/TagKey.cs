/*
 * Models one tag key and its named values, where each value gathers the chart series and
 * annotations that carry it. Adding a series or annotation under an existing value name reuses
 * that value, and the value stays visible once any addition has made it visible. SortValues orders
 * the values by a text prefix and then a trailing integer, so numeric suffixes sort by number
 * rather than as text. Name and IsSelected raise change notifications for binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.RenderableSeries;
using System.Runtime.CompilerServices;
using System.Globalization;
using Charting;

namespace NormeRex.Desktop.AnalysisControls.Tags
{
    public class TagKey : INotifyPropertyChanged
    {
        private string _Name;
        private bool _IsSelected;

        /// <summary>
        /// Exposed only as an IEnumerable, so callers can enumerate the values while AddValue and
        /// SortValues change them.
        /// </summary>
        private readonly ObservableCollection<TagValue> _Values = new ObservableCollection<TagValue>();

        public TagKey(string name)
        {
            Name = name;
        }

        public IEnumerable<TagValue> Values => _Values;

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

        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                _IsSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public TagValue AddValue(string valueName, BaseRenderableSeries series, bool isVisible)
        {
            // Names are matched exactly and case-sensitively, so "Tag1" and "tag1" become two
            // separate values.
            var existingTv = _Values.FirstOrDefault(tv => tv.Name == valueName);
            if (existingTv != null)
            {
                existingTv.Series.Add(series);

                // Visibility is sticky: a value that is already visible stays visible even when
                // this call passes false.
                if (existingTv.IsVisible)
                {
                    isVisible = true;
                }

                existingTv.IsVisible = isVisible;

                return existingTv;
            }
            
            var result = new TagValue(valueName)
            {
                IsVisible = isVisible
            };

            result.Series.Add(series);

            _Values.Add(result);

            return result;
        }

        public void SortValues()
        {
            _Values.SortInPlace((x, y) =>
            {
                string prefixX;
                int numberX;
                string prefixY;
                int numberY;
                getPrefix(x.Name, out prefixX, out numberX);
                getPrefix(y.Name, out prefixY, out numberY);
                // Prefixes are compared case-insensitively in the current culture, and only equal
                // prefixes fall back to the trailing numbers. For example, "Tag2" sorts before
                // "Tag10" because 2 - 10 is negative.
                int result = string.Compare(prefixX, prefixY, StringComparison.CurrentCultureIgnoreCase);
                if(result == 0)
                {
                    return (numberX - numberY);
                }
                return result;
            });
        }

        /// <summary>
        /// Splits a name into the text before its trailing digits and the integer value of those
        /// digits, so "Tag12" gives "Tag" and 12. If there are no trailing digits, or the digits
        /// overflow int, the whole name comes back with number 0.
        /// </summary>
        private void getPrefix(string name, out string preffix, out int number)
        {
            preffix = name;
            number = 0;

            Regex rx = new Regex("(?<n>[\\d]+)$");
            Match match = rx.Match(name);
            if(!match.Success)
            {
                return;
            }
            Group gn = match.Groups["n"];
            string p = name.Substring(0, name.Length - gn.Length);
            if (!gn.Success || !Regex.IsMatch(p, "^.*$"))
            {
                return;
            }
            
            if(!int.TryParse(gn.Value, NumberStyles.Integer, CultureInfo.CurrentCulture, out number))
            {
                return;
            }

            preffix = p;
        }

        /// <summary>
        /// Performs the same merge as the series overload, but adds the annotation to the value's
        /// Annotations list.
        /// </summary>
        public TagValue AddValue(string valueName, AnnotationBase annotation, bool isVisible)
        {
            var existingTv = _Values.FirstOrDefault(tv => tv.Name == valueName);
            if (existingTv != null)
            {
                existingTv.Annotations.Add(annotation);

                if (existingTv.IsVisible)
                {
                    isVisible = true;
                }

                existingTv.IsVisible = isVisible;

                return existingTv;
            }
            
            var result = new TagValue(valueName)
            {
                IsVisible = isVisible
            };

            result.Annotations.Add(annotation);

            _Values.Add(result);
            
            return result;
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
