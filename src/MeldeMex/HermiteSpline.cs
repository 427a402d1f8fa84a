/*
 * Evaluates a cubic Hermite curve between two points with given tangents. calculatePosition
 * returns the point at parameter t and calculateTangent returns its derivative, both built from
 * fixed blending polynomials over the four stored vectors.
 */
using UnityEngine;

namespace MeldeMex
{
    // http://cubic.org/docs/hermite.htm
    public class HermiteSpline
    {
        private Vector3 mPoint1;
        private Vector3 mPoint2;
        private Vector3 mTangent1;
        private Vector3 mTangent2;

        public HermiteSpline(Vector3 point1, Vector3 point2, Vector3 tangent1, Vector3 tangent2)
        {
            this.mPoint1 = point1;
            this.mPoint2 = point2;
            this.mTangent1 = tangent1;
            this.mTangent2 = tangent2;
        }

        public Vector3 calculatePosition(float t)
        {
            // 0 <= t <= 1
            float tt = t * t;
            float ttt = tt * t;
            // The four weights are the Hermite basis functions. At t = 0 they are (1, 0, 0, 0) and
            // at t = 1 they are (0, 1, 0, 0), so the curve starts at point1 and ends at point2. At
            // t = 0.5 they are 0.5, 0.5, 0.125 and -0.125.
            Vector3 position = (2 * ttt - 3 * tt + 1) * this.mPoint1 +
                (-2 * ttt + 3 * tt) * this.mPoint2 +
                (ttt - 2 * tt + t) * this.mTangent1 +
                (ttt - tt) * this.mTangent2;
            return position;
        }

        public Vector3 calculateTangent(float t)
        {
            // 0 <= t <= 1
            float tt = t * t;
            // Each weight is the derivative of the matching weight in calculatePosition, so the
            // result equals tangent1 at t = 0 and tangent2 at t = 1; it is not normalized.
            Vector3 tangent = (6 * tt - 6 * t) * this.mPoint1 +
                (-6 * tt + 6 * t) * this.mPoint2 +
                (3 * tt - 4 * t + 1) * this.mTangent1 +
                (3 * tt - 2 * t) * this.mTangent2;
            return tangent;
        }

        public Vector3 getPoint1()
        {
            return this.mPoint1;
        }

        public Vector3 getPoint2()
        {
            return this.mPoint2;
        }

        public Vector3 getTangent1()
        {
            return this.mTangent1;
        }

        public Vector3 getTangent2()
        {
            return this.mTangent2;
        }

        public override string ToString()
        {
            return "P1: " + this.mPoint1 + ", P2: " + this.mPoint2 + ", T1: " + this.mTangent1 + ", T2: " + this.mTangent2;
        }

        public float getLinearLength()
        {
            // Straight-line distance between the end points, never longer than the curve itself.
            return (this.mPoint2 - this.mPoint1).magnitude; 
        }
    }
}
