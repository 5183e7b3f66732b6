// Stand-in for Syncfusion.Shared.Wpf (not served): the untyped-sequence extension our callers use (028's property
// editors and report template IDs view model read a non-generic IEnumerable/IList into a List<T>).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.Linq
{
    public static class EnumerableExtensions
    {
        public static List<T> ToList<T>(this IEnumerable source)
        {
            return source.Cast<T>().ToList();
        }
    }
}
