/*
 * Checks small standalone helpers with fixed inputs against worked results; none of them needs the
 * engine reset or a running game. Vectors are compared with near, which allows for float rounding.
 * The random tests rely only on seeding and ranges, never on particular drawn values.
 */
using System;
using System.Collections.Generic;
using MeldeMex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HelperTests
    {
        private static void near(Vector3 expected, Vector3 actual)
        {
            // A gap under 1e-5 in length counts as equal; the message shows both vectors when it
            // fails.
            Assert.True((expected - actual).magnitude < 1e-5f, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void HelpDataFindsTopicsAndSpacesText()
        {
            var help = new HelpData();
            var main = new HelpTopic("main", "Main", "a\nb", null, null);
            var fire = new HelpTopic("fire", "Fire", "x\ny", "c\nd", null, HelpFlags.None);
            help.setMainTopic(main);
            help.addTopic(fire);
            Assert.Same(fire, help.findTopic("fire"));
            Assert.Null(help.findTopic("water"));
            // A null id yields null rather than throwing.
            Assert.Null(help.findTopic(null));
            // Adding a topic that is already there throws instead of replacing it.
            Assert.Throws<ArgumentException>(() => help.addTopic(fire));
            // Single line breaks in the main topic's text come back doubled, while the fire topic
            // keeps "x\ny" as given.
            Assert.Equal("a\n\nb", main.getDescription());
            Assert.Equal("x\ny", fire.getDescription());

            var groups = new List<HelpLinkGroup> { new HelpLinkGroup("late", 5), new HelpLinkGroup("early", -2), new HelpLinkGroup("", 0) };
            // The comparer orders groups by their number, ascending: -2, 0, 5.
            groups.Sort(HelpLinkGroup.compare);
            Assert.Equal(new[] { "early", "", "late" }, groups.ConvertAll(g => g.getId()));
        }

        [Fact]
        public void HermiteSplineMeetsItsEndsAndTangents()
        {
            var spline = new HermiteSpline(Vector3.zero, new Vector3(3, 4, 0), new Vector3(0, 1, 0), new Vector3(0, -1, 0));
            near(Vector3.zero, spline.calculatePosition(0));
            near(new Vector3(3, 4, 0), spline.calculatePosition(1));
            // 0.5 * p2 + 0.125 * t1 - 0.125 * t2
            near(new Vector3(1.5f, 2.25f, 0), spline.calculatePosition(0.5f));
            near(new Vector3(0, 1, 0), spline.calculateTangent(0));
            near(new Vector3(0, -1, 0), spline.calculateTangent(1));
            // The linear length is the straight distance between the ends, a 3-4-5 triangle.
            Assert.Equal(5f, spline.getLinearLength());
        }

        [Fact]
        public void MathUtilComputes()
        {
            Assert.True(MathUtil.isPowerOfTwo(64));
            Assert.False(MathUtil.isPowerOfTwo(0));
            Assert.False(MathUtil.isPowerOfTwo(12));
            Assert.Equal(243, MathUtil.intPow(3, 5));
            Assert.Equal(1, MathUtil.intPow(7, 0));
            // 0.25 is half a step of 0.5 and rounds up to 0.5, while -0.25 rounds up to 0, so
            // halves go toward positive.
            Assert.Equal(0.5f, MathUtil.Quantize(0.25f, 0.5f));
            Assert.Equal(0f, MathUtil.Quantize(-0.25f, 0.5f));
            // Per axis: 0.9 → 1, -0.6 → -0.5, 2.3 → 2.5, each the nearest multiple of 0.5.
            near(new Vector3(1f, -0.5f, 2.5f), MathUtil.Quantize(new Vector3(0.9f, -0.6f, 2.3f), 0.5f));
            // A quarter turn counterclockwise takes (1, 0) to (0, 1).
            Vector2 rotated = MathUtil.rotate(new Vector2(1, 0), MathUtil.HalfPi);
            near(new Vector3(0, 1, 0), new Vector3(rotated.x, rotated.y, 0));
            Assert.Equal(212f, MathUtil.celsiusToFarenheight(100f));
            // The flat distance ignores y, leaving x 3 and z 4: 25 squared, 5 plain.
            Assert.Equal(25f, MathUtil.flatSqrDistance(new Vector3(0, 5, 0), new Vector3(3, -2, 4)));
            Assert.Equal(5f, MathUtil.flatDistance(new Vector3(0, 5, 0), new Vector3(3, -2, 4)));
            Assert.True(MathUtil.isNaN(new Vector3(0, float.NaN, 0)));
            // The ray counts as a line, so a sphere behind the origin is hit too.
            var ray = new Ray(Vector3.zero, Vector3.forward);
            // The sphere at z = -10 is 0.5 off the line, inside radius 1.
            Assert.True(MathUtil.raySphereIntersection(ray, new Vector3(0.5f, 0, -10), 1f));
            // Here the sphere is 2 off the line, beyond radius 1, so it is missed.
            Assert.False(MathUtil.raySphereIntersection(ray, new Vector3(2, 0, 10), 1f));
        }

        [Fact]
        public void RandomGeneratorRepeatsASeedAndKeepsRanges()
        {
            var a = new RandomGenerator(7);
            var b = new RandomGenerator(7);
            for (int i = 0; i < 20; i++)
            {
                // Two generators with the same seed give the same sequence.
                Assert.Equal(a.range(1000), b.range(1000));
            }
            for (int i = 0; i < 20; i++)
            {
                // Only 5 can come from range(5, 6), so the integer upper bound is excluded.
                Assert.Equal(5, a.range(5, 6));
                float f = a.range(-2f, 3f);
                Assert.InRange(f, -2f, 3f);
                // Probability 0 never gives true and 1 always does.
                Assert.False(a.randomBool(0f));
                Assert.True(a.randomBool(1f));
                Vector3 v = a.rangeFlatVector(4f);
                Assert.Equal(0f, v.y);
                Assert.InRange(v.x, -4f, 4f);
                // A flat direction has unit length, to 4 decimals.
                Assert.Equal(1f, a.randomFlatDirection().magnitude, 4);
            }
        }

        [Fact]
        public void EditorUtilCleansNames()
        {
            // The folder, extension and "Prefab" suffix go, and the rest splits at underscores and
            // case changes into capitalised words.
            Assert.Equal("Rock Big Stone", EditorUtil.getCleanName("Assets/Models/rock_bigStonePrefab.prefab"));
            Assert.Equal("Wall", EditorUtil.getCleanName("wall_Desktop.fbx"));
            // A digit after letters starts a new word.
            Assert.Equal("Hut 2", EditorUtil.getCleanName("hut2"));
            Assert.Throws<Exception>(() => EditorUtil.getCleanName(new GameObject("x")));
        }
    }
}
