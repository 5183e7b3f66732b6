/*
 * Named group of matrix entries, whose list the constructor creates empty so adds work
 * immediately.
 */
using System.Collections.Generic;

namespace App
{
    internal class MatrixGroup
    {
        public MatrixGroup()
        {
            Matrices = new List<MatrixEntry>();
        }

        public string Name { get; set; }
        public List<MatrixEntry> Matrices { get; set; }
    }
}
