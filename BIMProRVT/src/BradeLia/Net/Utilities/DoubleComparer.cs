/*
 * Counts two doubles as equal when they differ by at most the tolerance, which defaults to
 * 0.000001. Every value hashes alike, so hashed collections fall back to Equals.
 */
using System;
using System.Collections.Generic;

namespace BradeLia.Net.Utilities
{
    class DoubleComparer : IEqualityComparer<double>
    {
        private double _tolerance = 0.000001;

        public DoubleComparer()
        {
        }

        public DoubleComparer(double tolerance)
        {
            this._tolerance = tolerance;
        }

        public bool Equals(double x, double y)
        {
            return Math.Abs(x - y) <= this._tolerance;
        }

        public int GetHashCode(double obj)
        {
            return base.GetHashCode();
        }
    }
}
