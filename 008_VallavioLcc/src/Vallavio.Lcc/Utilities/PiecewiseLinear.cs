/*
 * Evaluates a polyline given by breakpoint arrays: it interpolates inside the range and extends
 * the end segments linearly outside it. The x values are expected in ascending order, and nothing
 * checks that.
 */
using System;

namespace Vallavio.Lcc.Utilities
{
    public class PiecewiseLinear
    {
        private readonly double[] _xPoints;
        private readonly double[] _yPoints;

        public PiecewiseLinear(double[] xPoints, double[] yPoints)
        {
            if (xPoints == null || yPoints == null)
                throw new ArgumentNullException("Breakpoints cannot be null.");
            if (xPoints.Length != yPoints.Length)
                throw new ArgumentException("X and Y arrays must have the same length.");
            if (xPoints.Length < 2)
                throw new ArgumentException("At least 2 breakpoints are required.");

            // The arrays are kept by reference, so later changes made by the caller alter the
            // curve.
            _xPoints = xPoints;
            _yPoints = yPoints;
        }

        public double Evaluate(double x)
        {
            // With points (0,10) and (10,20), Evaluate(-5) gives 5 and Evaluate(15) gives 25, not
            // clamped end values.
            if (x <= _xPoints[0])
                return Interpolate(0, x);
            if (x >= _xPoints[_xPoints.Length - 1])
                return Interpolate(_xPoints.Length - 2, x);

            for (int i = 0; i < _xPoints.Length - 1; i++)
            {
                if (x <= _xPoints[i + 1])
                    return Interpolate(i, x);
            }

            // Reached only when x is NaN, since every comparison above is then false; the result
            // is NaN.
            return Interpolate(_xPoints.Length - 2, x);
        }

        private double Interpolate(int segmentIndex, double x)
        {
            double x0 = _xPoints[segmentIndex];
            double x1 = _xPoints[segmentIndex + 1];
            double y0 = _yPoints[segmentIndex];
            double y1 = _yPoints[segmentIndex + 1];

            // A zero-width segment from repeated x values returns its left y instead of dividing
            // by zero.
            if (Math.Abs(x1 - x0) < 1e-15)
                return y0;

            double t = (x - x0) / (x1 - x0);
            return y0 + t * (y1 - y0);
        }
    }
}
