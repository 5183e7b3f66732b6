/*
 * Orders quality-control file references by timestamp and can cap how many are returned, following
 * a Limit given at construction. SortAndLimit sorts first and then truncates, so any cap keeps
 * entries from the front of the sorted order. With a null Limit, the files come back newest first
 * with no cap.
 */
namespace QualityControlOrdering
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.Data.Xml;
    using NormeRex.QualityControl;
    
    internal class QualityControlFileSorter
    {
        private readonly global::NormeRex.Data.Xml.Limit limits;
        
        public QualityControlFileSorter(global::NormeRex.Data.Xml.Limit limits)
        {
            this.limits = limits;
        }
        
        private global::NormeRex.Data.Xml.Limit Limits
        {
            get
            {
                return limits;
            }
        }
        
        public IEnumerable<QualityControlFileReference> SortAndLimit(IEnumerable<QualityControlFileReference> files)
        {
            var ordered = this.OrderFiles(files);
            return this.ApplyLimit(ordered);
        }
        
        private IEnumerable<QualityControlFileReference> OrderFiles(IEnumerable<QualityControlFileReference> files)
        {
            global::System.Func<QualityControlFileReference, global::System.DateTime> timestampSelector = x => x.Timestamp;
            // When Limits is null, the null-conditional yields null and the order falls back to
            // MostRecentFirst.
            var orderBy = Limits?.OrderBy ?? global::NormeRex.Data.Xml.OrderBy.MostRecentFirst;
            return QualityControlFileSorter.OrderFiles(files, timestampSelector, orderBy);
        }
        
        private static IEnumerable<QualityControlFileReference> OrderFiles(IEnumerable<QualityControlFileReference> files, global::System.Func<QualityControlFileReference, global::System.DateTime> timestampSelector, global::NormeRex.Data.Xml.OrderBy orderBy)
        {
            switch (orderBy)
            {
                case global::NormeRex.Data.Xml.OrderBy.MostRecentFirst:
                    // LINQ ordering is deferred and stable, so files with equal timestamps keep
                    // their input order.
                    return files.OrderByDescending(timestampSelector);
                case global::NormeRex.Data.Xml.OrderBy.OldestFirst:
                    return files.OrderBy(timestampSelector);
                default:
                    // An OrderBy value other than the two handled cases throws.
                    throw new ArgumentOutOfRangeException(nameof(orderBy));
            }
        }
        
        private IEnumerable<QualityControlFileReference> ApplyLimit(IEnumerable<QualityControlFileReference> files)
        {
            // Comparing with true covers both a null Limits and NumberSpecified being false, and
            // in both cases every file passes through.
            if (Limits?.NumberSpecified != true)
            {
                return files;
            }
            
            // For example, Number 3 on five files ordered newest first yields the three most
            // recent. A Number of zero or below yields nothing.
            return files.Take(Limits.Number);
        }
    }
}
