/*
 * Small static math helpers: a power-of-two test, an integer power, rounding to a grid, a NaN
 * test, a ray against a sphere, 2D rotation, temperature conversion and distances in the XZ plane.
 */
using System;
using UnityEngine;

namespace MeldeMex
{
    public static class MathUtil
    {
        public const float HalfPi = (float)Math.PI * 0.5f;
        public const float TwoPi = (float)Math.PI * 2.0f;
        public const float Sqrt2 = 1.4142135f;
        public const float Sqrt3 = 1.7320508f;

        public static bool isPowerOfTwo(int x)
        {
            // ~x + 1 is -x, and x & -x keeps only the lowest set bit, which equals x only when
            // exactly one bit is set. So 8 gives true, while 12 (1100) gives 0100 and false.
            return (x != 0) && ((x & (~x + 1)) == x);
        }

        public static int intPow(int x, int pow)
        {
            int ret = 1;
            // Squaring loop: 3^5, with pow 101 in binary, gives ret 3, then x 81, then ret 243.
            // pow must not be negative, because the loop ends only when the shifted pow reaches
            // zero; products wrap on overflow.
            while (pow != 0)
            {
                if ((pow & 1) == 1)
                {
                    ret *= x;
                }
                x *= x;
                pow >>= 1;
            }
            return ret;
        }

        public static Vector3 Quantize(Vector3 v, float quantization)
        {
            // Rounds to the nearest multiple of quantization, with halves going up: 0.7 with step
            // 0.5 gives floor(1.9) = 1, so 0.5. The step must be nonzero.
            v.x = Mathf.Floor((v.x + quantization * 0.5f) / quantization) * quantization;
            v.y = Mathf.Floor((v.y + quantization * 0.5f) / quantization) * quantization;
            v.z = Mathf.Floor((v.z + quantization * 0.5f) / quantization) * quantization;
            return v;
        }

        public static float Quantize(float f, float quantization)
        {
            return Mathf.Floor((f + quantization * 0.5f) / quantization) * quantization;
        }

        public static bool isNaN(Vector3 v)
        {
            return float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z);
        }

        public static bool raySphereIntersection(Ray ray, Vector3 spherePosition, float sphereRadius)
        {
            // t is the projection of the center onto the ray, using the unit direction that Ray
            // keeps. t isn't clamped, so the whole line is tested, and a line touching exactly at
            // the radius doesn't count.
            float t = Vector3.Dot(spherePosition - ray.origin, ray.direction);
            Vector3 nearestPoint = ray.origin + ray.direction * t;
            return (nearestPoint - spherePosition).sqrMagnitude < sphereRadius * sphereRadius;
        }

        public static Vector2 rotate(Vector2 v, float angle)
        {
            // Rotates counter-clockwise by angle in radians: (1, 0) rotated by pi/2 gives (0, 1).
            return new Vector2(
                Mathf.Cos(angle) * v.x - Mathf.Sin(angle) * v.y,
                Mathf.Sin(angle) * v.x + Mathf.Cos(angle) * v.y);
        }

        public static Vector3 flatten(Vector3 v)
        {
            return new Vector3(v.x, 0.0f, v.z);
        }

        public static float celsiusToFarenheight(float c)
        {
            return c * 1.8f + 32;
        }

        public static float flatSqrDistance(Vector3 v1, Vector3 v2)
        {
            float diffX = v2.x - v1.x;
            float diffZ = v2.z - v1.z;
            return diffX * diffX + diffZ * diffZ;
        }

        public static float flatDistance(Vector3 v1, Vector3 v2)
        {
            Vector3 diff = v2 - v1;
            diff.y = 0;
            return diff.magnitude;
        }
    }
}
