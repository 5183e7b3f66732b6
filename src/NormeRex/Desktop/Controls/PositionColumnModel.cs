/*
 * Editing model for a position column: it offers every PositionColumnType value for selection by
 * index, can be loaded from an existing PositionColumn and converts back to one, and Clone reuses
 * that round trip.
 */
using System.Collections.ObjectModel;
using System.Linq;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls
{
    internal class PositionColumnModel : ColumnModelBase<PositionColumn>
    {
        private readonly ObservableCollection<PositionColumnType> _types = new ObservableCollection<PositionColumnType>();

        public PositionColumnModel(IProtocolContext context) : base(context) {
            // The list is filled once from the enum's values, and SelectedTypeIndex positions
            // refer to this order.
            _types.AddRange(typeof(PositionColumnType).GetEnumValues().OfType<PositionColumnType>());
        }

        public PositionColumnModel(PositionColumn pc, IProtocolContext context) : this(context) {
            Name = pc.Name;
            Type = pc.Type;
        }

        public System.Collections.Generic.IEnumerable<PositionColumnType> Types => _types;

        public int SelectedTypeIndex {
            get => _types.IndexOf(Type);
            set {
                // Indexes outside the list are ignored, so the type keeps its previous value.
                if (value < 0 || value >= _types.Count) return;
                Type = _types[value];
                RaisePropertyChanged(nameof(SelectedTypeIndex));
            }
        }

        /// <summary>
        /// Until a value is chosen or loaded, this holds the enum's default value.
        /// </summary>
        private PositionColumnType Type { get; set; }

        public override ColumnType ColumnType => ColumnType.Position;


        public override PositionColumn GetDataModel() {
            return new PositionColumn() {
                Name = Name,
                Type = Type
            };
        }

        public override IColumnModel Clone() {
            return new PositionColumnModel(GetDataModel(), Context);
        }
    }
}
