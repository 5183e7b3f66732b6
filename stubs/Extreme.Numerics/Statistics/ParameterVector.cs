// Stand-in for the outside numerics library (Extreme.Statistics), handing the numerical work on to MathNet.Numerics.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Extreme.Mathematics;

namespace Extreme.Statistics
{
    /// <summary>
    /// The estimated parameters of a regression model.
    /// </summary>
    public sealed class ParameterVector : IEnumerable<Parameter>
    {
        private readonly Parameter[] _parameters;

        internal ParameterVector(double[] values, double[] standardErrors, int degreesOfFreedom)
        {
            _parameters = values.Select((value, i) => new Parameter(value, standardErrors[i], degreesOfFreedom)).ToArray();
        }

        public int Count => _parameters.Length;

        public Parameter this[int index] => _parameters[index];

        public Vector<double> Values => Vector.Create(_parameters.Select(p => p.Value).ToArray());

        public Vector<double> StandardErrors => Vector.Create(_parameters.Select(p => p.StandardError).ToArray());

        public IEnumerator<Parameter> GetEnumerator() => ((IEnumerable<Parameter>)_parameters).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
