/*
 * Collects transform output values in an observable list; each entry records its container, a
 * value and a reference name built by the Create factory.
 */
using System.Collections.ObjectModel;



namespace NormeRex.MatrixTransform.Analysis
{
    public class ProcessingData
    {
        internal ObservableCollection<TransformOutputVariable> TransformOutputVariables { get; set; } = new ObservableCollection<TransformOutputVariable>();




        internal class TransformOutputVariable
        {
            internal int ContainerIndex { get; set; }
            internal string ReferenceName { get; set; }    
            internal double Value { get; set; }

            internal static TransformOutputVariable Create(string name, double value, int transformIndex, int containerIndex)
            {
              // With transformIndex 2 and name "Mean", ReferenceName becomes "TOV2.Mean"; the
              // container index is not part of the name.
              return new TransformOutputVariable {ContainerIndex = containerIndex, ReferenceName = string.Format("TOV{0}.{1}", transformIndex, name), Value = value};
            }
        }

    }
}
