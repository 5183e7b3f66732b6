/*
 * Edit model for a sample column that turns a SampleColumn into bindable properties and back. The
 * group-numbers choice is one entry from a shared static option list. The view binds that list and
 * selects by index, GetDataModel writes the chosen value back, and Clone makes a copy by
 * round-tripping through that data model.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.PlugIns.Validation;

namespace NormeRex.Desktop.Controls
{
    internal class SampleColumnModel : ColumnModelBase<SampleColumn>
    {
        /// <summary>
        /// The option instances are static and shared by every model, so the view can compare a
        /// selection against them by reference. Only the last option has a display name set here.
        /// </summary>
        private static readonly ISelectableValue<SampleGroupNumbers>[] _groupNumbersOptions =
        {
           new Selectable<SampleGroupNumbers>(SampleGroupNumbers.IgnoreGroups),
           new Selectable<SampleGroupNumbers>(SampleGroupNumbers.Include),
           new Selectable<SampleGroupNumbers>(SampleGroupNumbers.UseGroupsUnlessFewerThanTwo, "Exclude For Types With One Group")
        };

        public SampleColumnModel(IProtocolContext context)
            : base(context)
        {
            // New columns start with the first option, IgnoreGroups.
            this.GroupNumbers = _groupNumbersOptions.FirstOrDefault();
        }

        public SampleColumnModel(SampleColumn sc, IProtocolContext context)
            : this(context)
        {
            this.Name = sc.Name;
            this.IncludeIcons = sc.IncludeIcons;
            // This picks the shared option whose value equals the stored enum, so the index getter
            // can later find it in the array.
            this.GroupNumbers = _groupNumbersOptions.FirstOrDefault(o => o.Value == sc.GroupNumbers);
        }

        public IEnumerable<ISelectableBase> GroupNumbersOptions => _groupNumbersOptions;

        public int SelectedGroupNumbersOptionIndex
        {
            // Array.IndexOf compares the shared option instances. It returns -1 when the field
            // holds nothing from the array.
            get => System.Array.IndexOf(_groupNumbersOptions, this.GroupNumbers);

            set
            {
                // An out-of-range index, such as -1 from a cleared selection, is ignored and keeps
                // the current option.
                if (value < 0 || value >= _groupNumbersOptions.Length)
                {
                    return;
                }

                this.GroupNumbers = _groupNumbersOptions[value];
                this.RaisePropertyChanged(nameof(this.SelectedGroupNumbersOptionIndex));
            }
        }

        private ISelectableValue<SampleGroupNumbers> GroupNumbers { get; set; }

        public bool IncludeIcons { get; set; }

        public override ColumnType ColumnType => ColumnType.Sample;

        public override SampleColumn GetDataModel() =>
            new SampleColumn
            {
                Name = this.Name,
                IncludeIcons = this.IncludeIcons,
                GroupNumbers = this.GroupNumbers.Value
            };

        /// <summary>
        /// Clone goes through GetDataModel, so the copy holds the same values but none of this
        /// model's other state.
        /// </summary>
        public override IColumnModel Clone() => new SampleColumnModel(this.GetDataModel(), this.Context);
    }
}
