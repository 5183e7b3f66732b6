using System;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable once CheckNamespace

namespace AssayPlugIns.Utility.LinqExtensions
{
   /// <summary>
   /// Descriptive statistics as LINQ extensions over double sequences. The source is enumerated
   /// several times, so lazy queries are evaluated again on each pass.
   /// </summary>
   public static class Statistics
    {

       /// <summary>
       /// For use on small, non-random data sets
       /// </summary>
       /// <param name="source"></param>
       /// <returns></returns>
       public static double SampleVariance(this IEnumerable<double> source)
       {
           if (source == null)
           {
               throw new ArgumentNullException();
           }
           int count = source.Count();
           // With one item, count - 1 would be 0. An empty source instead throws from Average with
           // InvalidOperationException.
           if (count == 1)
           {
               throw new ArgumentException("Cannot find SampleVariance of 1 item");
           }
           var mean = source.Average();

           // Divides by n - 1 (Bessel). For example, {2, 4, 6} has a mean of 4 and squared
           // deviations summing to 8, so the result is 8 / 2 = 4.
           return source.Aggregate(0.0, (subtotal, item) => subtotal + ((item - mean) * (item - mean)), totaSum => totaSum / (count - 1.0));
       }

       /// <summary>
       /// For use on populations with known a known mean from a SAMPLE set.  
       /// </summary>
       /// <param name="source"></param>
       /// <returns></returns>
       public static double PopulationVariance(this IEnumerable<double> source)
       {
           if (source == null)
           {
               throw new ArgumentNullException();
           }

           var mean = source.Average();

           // Divides by n. For {2, 4, 6} the result is 8 / 3 ≈ 2.67. An empty source throws from
           // Average.
           return source.Aggregate(0.0, (subtotal, item) => subtotal + ((item - mean) * (item - mean)), totaSum => totaSum / source.Count());
       }

       /// <summary>
       /// for use on small, non-random data sets
       /// </summary>
       /// <param name="source"></param>
       /// <returns></returns>
       public static double SampleStandardDeviation(this IEnumerable<double> source)
       {
           return Math.Sqrt(SampleVariance(source));
       }


       /// <summary>
       /// for use on small, non-random data sets
       /// </summary>
       /// <typeparam name="T"></typeparam>
       /// <param name="source"></param>
       /// <param name="selector"></param>
       /// <returns></returns>
       public static double SampleStandardDeviation<T>(this IEnumerable<T> source, Func<T, double> selector)
       {
           return source.Select(selector).SampleStandardDeviation();
       }


       /// <summary>
       /// For use on populations with known a known mean from a SAMPLE set.  
       /// </summary>
       /// <param name="source"></param>
       /// <returns></returns>
       public static double PopulationStandardDeviation(this IEnumerable<double> source)
       {
           return Math.Sqrt(PopulationVariance(source));
       }


       /// <summary>
       /// For use on populations with known a known mean from a SAMPLE set.  
       /// </summary>
       /// <typeparam name="T"></typeparam>
       /// <param name="source"></param>
       /// <param name="selector"></param>
       /// <returns></returns>
       public static double PopulationStandardDeviation<T>(this IEnumerable<T> source, Func<T, double> selector)
       {
           return source.Select(selector).PopulationStandardDeviation();
       }

       /// <summary>
       /// Percentage Coefficient of Variance sample variance
       /// </summary>
       /// <param name="source"></param>
       /// <returns></returns>
       public static double SamplePercentageCV(this IEnumerable<double> source)
       {

           var mean = source.Average();
           // A zero mean would divide by zero, so the result is reported as 0%. A single item
           // still throws from SampleVariance.
           if(mean == 0)
           {
               return 0;
           }

           var sampleStandardDeviation = source.SampleStandardDeviation();
           // For example, a mean of 4 and an SD of 2 give 50%. A negative mean gives a negative
           // CV.
           return (100.0 * sampleStandardDeviation / mean);
       }

       public static double SampleStandardError(this IEnumerable<double> source)
       {
           int count = source.Count();
           // Fewer than two values have no sample SD, so 0 is returned instead of throwing.
           if (count < 2)
           {
               return 0;
           }

           double std = source.SampleStandardDeviation();
           // Standard error is SD / √n. For example, an SD of 2 with n = 4 gives 1.
           return std / Math.Sqrt(count);
       }

       public static double Median<T>(this IEnumerable<T> source) where T : struct
       {
           // Intermediate array fixes multiple enumeration possible issue
           var inputAsArray = source as T[] ?? source.ToArray();

           var nbrOfElements = inputAsArray.Count();
           if (nbrOfElements == 0)
           {
               throw new ArgumentException();
           }

           var sortedValues = inputAsArray.OrderBy(n => n);

           // For n = 4 the midpoint is 2, so the median averages the sorted elements at indexes 1
           // and 2. For n = 5 it takes the element at index 2.
           var midpoint = nbrOfElements / 2;
           var tmpMedian = Convert.ToDouble(sortedValues.ElementAt(midpoint));


           // if even number are in input array, then median is the midpoint of two elements
           if (nbrOfElements % 2 == 0)
               return (Convert.ToDouble(sortedValues.ElementAt(midpoint - 1)) + tmpMedian) / 2.0;

           // otherwise, input array has odd number of elements, so select true midpoint
           return tmpMedian;
       }

    }
}
