using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data.Xml
{
    /// <summary>
    /// Copies of lists of model objects.
    /// </summary>
    public static class ModelListExtensions
    {
        /// <summary>
        /// A new list holding a reflection copy of each item of the original.
        /// </summary>
        public static List<T> CopyReflectionObject<T>(this List<T> original) where T : new()
            => original?.Select(ModelExtensions.CopyReflectionObject).ToList();
    }
}
