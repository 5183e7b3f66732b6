/*
 * Accepts a quality file only when its path ends with the extension given by the subclass.
 */
using System;
using NormeRex.Data.Xml;

namespace NormeRex.QualityControl
{
    public abstract class TypedQualityFilesProvider : QualityFilesProvider
    {
        protected abstract string GetExtension();

        protected TypedQualityFilesProvider(IQualityMeasurementEnumerator enumerator, IQualityFileReader reader) : base(enumerator, reader)
        {
        }

        /// <summary>
        /// Null or empty paths are rejected. For example, with ".xml" the path "a.xml" passes.
        /// EndsWith is case-sensitive here.
        /// </summary>
        protected override bool IsFileCompatible(QualityControlFileReference file)
        {
            if (string.IsNullOrEmpty(file.Path))
                return false;
            return file.Path.EndsWith(GetExtension());
        }
    }
}
