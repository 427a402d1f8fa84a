/*
 * Wraps one System.Random as a singleton, adding float ranges, weighted booleans and random
 * vectors in the XZ plane. The seeded constructor repeats the same sequence for a given seed.
 */
using System;
using UnityEngine;

namespace MeldeMex
{
    public class RandomGenerator : Singleton<RandomGenerator>
    {
        private System.Random mRandom;

        public RandomGenerator()
        {
            mRandom = new System.Random();
        }

        public RandomGenerator(int seed)
        {
            mRandom = new System.Random(seed);
        }

        public int range(int max)
        {
            return mRandom.Next(max);
        }

        public int range(int min, int max)
        {
            // max is exclusive, as with Random.Next: range(1, 6) gives 1 to 5.
            return mRandom.Next(min, max);
        }

        public float range(float min, float max)
        {
            return (float)mRandom.NextDouble() * (max - min) + min;
        }

        public float range01()
        {
            return (float)mRandom.NextDouble();
        }

        public bool randomBool(float chance)
        {
            // A chance of 0 never returns true and 1 always does, because NextDouble is below 1.
            return mRandom.NextDouble() < chance;
        }

        public bool randomBool()
        {
            return randomBool(0.5f);
        }

        public Vector3 rangeFlatVector(float max)
        {
            return new Vector3(range(-max, max), 0.0f, range(-max, max));
        }

        public Vector3 randomFlatDirection()
        {
            return new Vector3(range(-1.0f, 1.0f), 0.0f, range(-1.0f, 1.0f)).normalized;
        }
    }
}
