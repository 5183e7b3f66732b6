/*
 * Pairs an X list with a Y list, keeping the caller's lists as given without copying them or
 * checking lengths; KineticDataForPosition rejects mismatched lengths.
 */
using System.Collections.Generic;

namespace AssayPlugIns.Data
{
    public class XYPointList
    {
        private readonly List<double> _x;
        private readonly List<double> _y;

        public XYPointList(List<double> x, List<double> y)
        {
            _x = x;
            _y = y;
        }

        public List<double> X
        {
            get
            {
                return _x;
            }
        }

        public List<double> Y
        {
            get
            {
                return _y;
            }
        }
    }
}
