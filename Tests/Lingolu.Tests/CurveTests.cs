using System;
using Microsoft.Xna.Framework;
using Xunit;
using Zennetor;

namespace Lingolu.Tests
{
    public class CurveTests
    {
        private static Quaternion Yaw(float degrees)
        {
            return Quaternion.CreateFromYawPitchRoll(MathHelper.ToRadians(degrees), 0, 0);
        }

        private static void AssertRotation(Quaternion expected, Quaternion actual)
        {
            Assert.True(Math.Abs(Quaternion.Dot(expected, actual)) > 0.99999f, expected + " != " + actual);
        }

        [Fact]
        public void QuatCurveInterpolatesBetweenKeysInTimeOrder()
        {
            QuatCurve curve = new QuatCurve();
            curve.AddQuatCurveSegment(new QuatCurveSegment(Yaw(0), 0));
            curve.AddQuatCurveSegment(new QuatCurveSegment(Yaw(90), 1));
            curve.AddQuatCurveSegment(new QuatCurveSegment(Yaw(180), 3));

            AssertRotation(Yaw(90), curve.Evaluate(1));
            AssertRotation(Yaw(135), curve.Evaluate(2));
            // Time wraps at the last key.
            AssertRotation(Yaw(135), curve.Evaluate(5));

            // An equal time replaces the key, another goes in its place in time order.
            curve.InsertQuatCurveSegment(new QuatCurveSegment(Yaw(30), 1));
            curve.InsertQuatCurveSegment(new QuatCurveSegment(Yaw(60), 2));
            Assert.Equal(new[] { 0f, 1f, 2f, 3f }, curve.QuaternionCurve.ConvertAll(s => s.Time));
            AssertRotation(Yaw(30), curve.Evaluate(1));
            AssertRotation(Yaw(45), curve.Evaluate(1.5f));
        }

        [Fact]
        public void PathMovementLoopsItsDefaultPath()
        {
            Dynob dynob = new Dynob();
            Vector2Property position = new Vector2Property { Name = "position" };
            dynob.AddProperty(position);
            PathMovement movement = new PathMovement();
            dynob.AddModifier(movement);
            dynob.Initialize();

            movement.Update(700);
            Assert.Equal(new Vector2(450, 250), position.Value);
            movement.Update(2800 + 1400);
            Assert.Equal(new Vector2(250, 450), position.Value);
        }

        [Fact]
        public void Curve2DTangentsFollowNeighboursAndEndsHold()
        {
            Curve2D curve = new Curve2D();
            curve.addKey(0, 0, 5);
            curve.addKey(1, 1, 5);
            curve.addKey(3, 6, 5);
            curve.SetTangents();

            // dv = 6 over dt = 3, scaled by the one and two time units on each side.
            Assert.Equal(2f, curve.curveX.Keys[1].TangentIn, 4);
            Assert.Equal(4f, curve.curveX.Keys[1].TangentOut, 4);
            Assert.Equal(0f, curve.curveY.Keys[1].TangentOut);
            Assert.Equal(3f, curve.Duration);
            Assert.Equal(new Vector2(6, 5), curve.GetPointOnCurve(10));
            Assert.Equal(new Vector2(0, 5), curve.GetPointOnCurve(-10));
        }

        [Fact]
        public void Vector3SamplerClampsOutsideAndBlendsInside()
        {
            Vector3Sampler sampler = new Vector3Sampler();
            sampler.AddData(10, new Vector3(0, 0, 0));
            sampler.AddData(20, new Vector3(4, 0, 0));
            sampler.AddData(40, new Vector3(4, 8, 0));

            Assert.Equal(Vector3.Zero, sampler.GetSample(0));
            Assert.Equal(new Vector3(1, 0, 0), sampler.GetSample(12.5f));
            Assert.Equal(new Vector3(4, 2, 0), sampler.GetSample(25));
            Assert.Equal(new Vector3(4, 8, 0), sampler.GetSample(50));
        }
    }
}
