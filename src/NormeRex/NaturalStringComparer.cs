/*
 * Orders strings so that embedded numbers compare by value. Each string is stripped of spaces,
 * split into digit and non-digit runs, and cached. The runs are then compared pairwise until one
 * differs, numeric runs by integer value and others as strings. The cache lives until Dispose,
 * which nulls it, so Compare must not be called afterwards.
 */
namespace NormeRex
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class NaturalStringComparer : Comparer<string>, IDisposable
    {
        private const string Pattern = "([0-9]+)";

        private Dictionary<string, IReadOnlyList<string>> parts;

        public NaturalStringComparer()
        {
            this.Parts = new Dictionary<string, IReadOnlyList<string>>();
        }

        private Dictionary<string, IReadOnlyList<string>> Parts
        {
            get => this.parts;
            set => this.parts = value;
        }

        public void Dispose()
        {
            this.Parts.Clear();
            this.Parts = null;
        }

        public override int Compare(string left, string rigth)
        {
            // Two nulls compare equal here; a single null reaches the dictionary lookup, which
            // throws ArgumentNullException for a null key.
            if (left == rigth)
            {
                return 0;
            }

            var leftParts = this.GetParts(left);
            var rightParts = this.GetParts(rigth);

            return this.Compare(leftParts, rightParts);
        }

        private IReadOnlyList<string> GetParts(string text)
        {
            IReadOnlyList<string> cachedParts;
            if (this.Parts.TryGetValue(text, out cachedParts) == true)
            {
                return cachedParts;
            }

            cachedParts = Split(text);
            this.Parts.Add(text, cachedParts);

            return cachedParts;
        }

        private IReadOnlyList<string> Split(string text)
        {
            // The capturing group keeps digit runs in the output: "file10b" splits into "file",
            // "10", "b". Removing spaces makes "a 1" and "a1" compare equal.
            return Regex.Split(text.Replace(" ", ""), Pattern);
        }

        private int Compare(IReadOnlyList<string> left, IReadOnlyList<string> rigth)
        {
            var firstWhereNotEqual = left.Zip(rigth, this.ComparePart).FirstOrDefault(x => x != 0);

            if (firstWhereNotEqual != 0)
            {
                return firstWhereNotEqual;
            }

            // When all shared parts match, the string with fewer parts sorts first.
            if (rigth.Count > left.Count)
            {
                return -1;
            }

            if (left.Count > rigth.Count)
            {
                return 1;
            }
            return 0;
        }

        private int ComparePart(string leftOperand, string rightOperand)
        {
            if (leftOperand == rightOperand)
            {
                return 0;
            }

            // "2" against "10" gives -1 because both parse, and "01" against "1" gives 0. Digit
            // runs beyond int range fail to parse and fall back to culture-sensitive string
            // comparison.
            if (int.TryParse(leftOperand, out int leftNumeric) && int.TryParse(rightOperand, out int rightNumeric))
            {
                return leftNumeric.CompareTo(rightNumeric);
            }

            return leftOperand.CompareTo(rightOperand);
        }
    }
}
