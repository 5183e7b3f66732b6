// Stand-in for Syncfusion.Data.WPF (not served): the sort comparer a grid column is sorted by.
using System.Collections.Generic;

namespace Syncfusion.Data
{
    public class SortComparer
    {
        public string PropertyName { get; set; }

        public IComparer<object> Comparer { get; set; }
    }
}
