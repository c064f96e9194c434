/*
 * Checks Collision's box-sphere, segment-sphere, segment-box and segment-triangle tests on small
 * cases that can be worked by hand. Each case calls both the bool-only overload and the one that
 * returns contact points, and expects them to agree. Points are compared within a distance of 1e-4
 * to allow for float error.
 */
using Microsoft.Xna.Framework;
using Xunit;
using Zennetor;

namespace Lingolu.Tests
{
    public class CollisionTests
    {
        /// <summary>
        /// The box spans -1 to 1 on every axis, so its +x face lies at x = 1.
        /// </summary>
        private static readonly AABBox UnitBox = new AABBox { minVec = new Vector3(-1), maxVec = new Vector3(1) };

        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 1e-4f, expected + " != " + actual);
        }

        // Sphere centres on the x axis: overlapping from outside, apart, and inside near the +x face.
        [Theory]
        [InlineData(1.5f, 1f, true, 0.5f)]
        [InlineData(3f, 1f, false, 1f)]
        [InlineData(0.75f, 0.5f, true, 0.75f)]
        public void BoxSphereGivesContactPointsAndDepth(float x, float radius, bool hit, float depth)
        {
            Vector3 centre = new Vector3(x, 0, 0);
            Vector3 boxPoint, spherePoint;
            float penetration;

            Assert.Equal(hit, Collision.BoxSphereIntersection(UnitBox, centre, radius));
            Assert.Equal(hit, Collision.BoxSphereIntersection(UnitBox, centre, radius, out boxPoint, out spherePoint, out penetration));
            // In every row the depth is the distance between the two points: 1 − 0.5, 2 − 1, and 1
            // − 0.25 for the centre inside the box. This holds even for the miss.
            Assert.Equal(depth, penetration, 4);
            AssertNear(new Vector3(1, 0, 0), boxPoint);
            AssertNear(new Vector3(x - radius, 0, 0), spherePoint);
        }

        // Sphere of radius 1 at (1, 1, 0); segments along x at height y.
        [Theory]
        [InlineData(-2f, 4f, 1f, true, 0f, 2f)]
        [InlineData(1f, 4f, 1f, true, 1f, 2f)]
        [InlineData(-5f, -3f, 1f, false, 0f, 0f)]
        [InlineData(3f, 5f, 1f, false, 0f, 0f)]
        [InlineData(-2f, 4f, 3f, false, 0f, 0f)]
        public void SegmentSphereClipsToTheSphere(float sx, float tx, float y, bool hit, float inX, float outX)
        {
            // At y = 1 the line passes through the centre, so a segment from -2 to 4 enters at x =
            // 0 and leaves at x = 2. Starting at the centre (x = 1) makes the start itself the
            // entry point. Segments from -5 to -3 and from 3 to 5 lie on the same line but end
            // before or start after the sphere, so the test covers a finite segment. At y = 3 the
            // segment passes 2 above the centre and misses.
            Vector3 s = new Vector3(sx, y, 0), t = new Vector3(tx, y, 0), centre = new Vector3(1, 1, 0);
            Vector3 inPoint, outPoint;

            Assert.Equal(hit, Collision.RaySphereIntersection(s, t, centre, 1));
            Assert.Equal(hit, Collision.RaySphereIntersection(s, t, centre, 1, out inPoint, out outPoint));
            if (hit)
            {
                AssertNear(new Vector3(inX, 1, 0), inPoint);
                AssertNear(new Vector3(outX, 1, 0), outPoint);
            }
        }

        // Box from (0, 0, 0) to (2, 2, 2); segments in the plane z = 1.
        [Theory]
        [InlineData(-1f, 1f, 3f, 1f, true, 0f, 2f)]
        [InlineData(0.5f, 1f, 1.5f, 1f, true, 0.5f, 1.5f)]
        [InlineData(-3f, 1f, -1f, 1f, false, 0f, 0f)]
        [InlineData(-1.5f, 1f, 1f, -1.5f, false, 0f, 0f)]
        public void SegmentBoxClipsToTheBox(float sx, float sy, float tx, float ty, bool hit, float inX, float outX)
        {
            // One segment crosses the box from x = 0 to x = 2. One has both ends inside, so its
            // ends are the returned points. One ends before x = 0. The diagonal keeps x + y =
            // −0.5, while every box point has x and y ≥ 0, so it never enters.
            AABBox box = new AABBox { minVec = Vector3.Zero, maxVec = new Vector3(2) };
            Vector3 s = new Vector3(sx, sy, 1), t = new Vector3(tx, ty, 1);
            Vector3 inPoint, outPoint;

            Assert.Equal(hit, Collision.RayBoxIntersection(s, t, box, out inPoint, out outPoint));
            // SatBoxLineIntersection gives only a bool, which must agree with the clipping result.
            Assert.Equal(hit, Collision.SatBoxLineIntersection(box, s, t));
            if (hit)
            {
                Assert.Equal(inX, inPoint.X, 4);
                Assert.Equal(outX, outPoint.X, 4);
            }
        }

        // Triangle (0,0,0) (2,0,0) (0,2,0); crossing, beside it, short of it, parallel to it.
        [Theory]
        [InlineData(0.5f, 0.5f, -1f, 0.5f, 0.5f, 1f, true)]
        [InlineData(1.5f, 1.5f, -1f, 1.5f, 1.5f, 1f, false)]
        [InlineData(0.5f, 0.5f, -2f, 0.5f, 0.5f, -1f, false)]
        [InlineData(0.5f, 0.5f, 1f, 1f, 1f, 1f, false)]
        public void SegmentTriangleFindsTheCrossing(float sx, float sy, float sz, float tx, float ty, float tz, bool hit)
        {
            // The triangle lies in z = 0 with its hypotenuse on x + y = 2. The second segment
            // crosses the plane at (1.5, 1.5), where x + y = 3. The third ends at z = −1 before
            // reaching the plane. The fourth stays at z = 1.
            Vector3 point;
            Assert.Equal(hit, Collision.RayTriangleIntersection(new Vector3(sx, sy, sz), new Vector3(tx, ty, tz),
                Vector3.Zero, new Vector3(2, 0, 0), new Vector3(0, 2, 0), out point));
            if (hit)
            {
                // The expected point keeps the start's x and y because the only hit row has a
                // vertical segment.
                AssertNear(new Vector3(sx, sy, 0), point);
            }
        }
    }
}
