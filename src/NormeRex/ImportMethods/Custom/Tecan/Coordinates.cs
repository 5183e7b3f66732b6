/*
 * Immutable pair of integer X and Y values with value equality. Two instances holding the same X
 * and Y compare equal and hash alike.
 */
using System;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal readonly struct Coordinates : IEquatable<Coordinates>
    {
        public int X { get; }

        public int Y { get; }

        public Coordinates(int x, int y)
        {
            X = x;
            Y = y;
        }

        public bool Equals(Coordinates other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            if (obj is Coordinates i)
            {
                return Equals(i);
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Multiplying X by the prime 397 before the XOR keeps swapped pairs apart. For
            // example, (1,2) hashes to 397^2 = 399, while (2,1) hashes to 794^1 = 795.
            return X * 397 ^ Y;
        }
    }
}
