/*
 * Exercises animation pieces of the engine. These are QuatCurve key insertion and interpolation,
 * the Path3DMovement round trip through XML parameters and Clone, and FollowMovement when two
 * followers share one spot. The rest are RandomMovement copies reading level parameters, the
 * PathMovement default path, Curve2D tangents and Vector3Sampler blending. Modifiers are attached
 * to a Dynob that holds the named properties they read and write, and Initialize runs before the
 * first update. Rotations are compared up to sign.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Xunit;
using Zennetor;

namespace Lingolu.Tests
{
    public class CurveTests
    {
        private static Quaternion Yaw(float degrees)
        {
            // Yaw turns about the Y axis; degrees are converted to radians first.
            return Quaternion.CreateFromYawPitchRoll(MathHelper.ToRadians(degrees), 0, 0);
        }

        private static void AssertRotation(Quaternion expected, Quaternion actual)
        {
            // q and −q are the same rotation, so the absolute dot product is used; 0.99999 leaves
            // room for float error.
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
            // Time 2 is half way between the keys at 1 and 3, so yaw 90 to 180 gives 135. Time 5
            // then wraps by the last key time 3 back to 2.
            AssertRotation(Yaw(135), curve.Evaluate(2));
            // Time wraps at the last key.
            AssertRotation(Yaw(135), curve.Evaluate(5));

            // An equal time replaces the key, another goes in its place in time order.
            curve.InsertQuatCurveSegment(new QuatCurveSegment(Yaw(30), 1));
            // Yaw 30 replaced the key at 1, and 60 lands between 1 and 3.
            curve.InsertQuatCurveSegment(new QuatCurveSegment(Yaw(60), 2));
            Assert.Equal(new[] { 0f, 1f, 2f, 3f }, curve.QuaternionCurve.ConvertAll(s => s.Time));
            AssertRotation(Yaw(30), curve.Evaluate(1));
            // Time 1.5 is half way from 30 at time 1 to 60 at time 2, which gives 45.
            AssertRotation(Yaw(45), curve.Evaluate(1.5f));
        }

        [Fact]
        public void QuatCurveStartingAfterZeroHoldsItsFirstKeyUntilThen()
        {
            QuatCurve curve = new QuatCurve();
            curve.AddQuatCurveSegment(new QuatCurveSegment(Yaw(0), 1));
            curve.AddQuatCurveSegment(new QuatCurveSegment(Yaw(90), 3));
            // Time 2 is half way from yaw 0 at time 1 to 90 at time 3.
            AssertRotation(Yaw(45), curve.Evaluate(2));

            curve.AddQuatCurveSegment(new QuatCurveSegment(Yaw(180), 5));
            // Time 0.5 comes before the first key, which is held rather than wrapped. Time 4 is
            // half way from 90 at 3 to 180 at 5.
            AssertRotation(Yaw(0), curve.Evaluate(0.5f));
            AssertRotation(Yaw(135), curve.Evaluate(4));
        }

        private static Path3DMovement LoadPath(XElement xml)
        {
            Path3DMovement path = new Path3DMovement();
            foreach (XElement param in xml.Elements())
            {
                // Each child element becomes one parameter, added in document order.
                path.AddParameter(InstanceParameter.GetParameter(param, null));
            }
            return path;
        }

        // The editor saves a path with UpdateXml; the level reads it back.
        [Fact]
        public void Path3DMovementSavesAndCopiesWhatWasLoaded()
        {
            // The rotation keys are the identity and (0, 1, 0, 0), a half turn about Y.
            XElement xml = new XElement("Modifier",
                new XElement("Parameter", new XAttribute("type", "bool"), new XAttribute("name", "Active"), new XAttribute("value", "false")),
                new XElement("Parameter", new XAttribute("type", "bool"), new XAttribute("name", "RotationCurveClosed"), new XAttribute("value", "true")),
                new XElement("Parameter", new XAttribute("type", "Quaternion"), new XAttribute("name", "RotationKey"), new XAttribute("value", "0, 0, 0, 1")),
                new XElement("Parameter", new XAttribute("type", "Quaternion"), new XAttribute("name", "RotationKey"), new XAttribute("value", "0, 1, 0, 0")),
                new XElement("Parameter", new XAttribute("type", "float"), new XAttribute("name", "RotationKeyTime"), new XAttribute("value", "2")));
            Path3DMovement loaded = LoadPath(xml);

            // UpdateXml writes the loaded state back into the same element, and reloading it tests
            // the round trip.
            loaded.UpdateXml(xml);
            Path3DMovement reloaded = LoadPath(xml);
            Assert.False(reloaded.Active);
            Assert.True(reloaded.RotationCurve.IsClosed);
            // A copy turns as the original does.
            Path3DMovement copy = (Path3DMovement)reloaded.Clone();
            // The copy is compared with the first load at time 1, between the two keys.
            AssertRotation(loaded.RotationCurve.Evaluate(1), copy.RotationCurve.Evaluate(1));
        }

        [Fact]
        public void FollowersOnTheTargetOrOnOneSpotStayFinite()
        {
            Vector3Property target = new Vector3Property { Name = "target" };
            Vector3Property[] positions = new Vector3Property[2];
            FollowMovement[] followers = new FollowMovement[2];
            for (int i = 0; i < 2; i++)
            {
                Dynob dynob = new Dynob();
                positions[i] = new Vector3Property { Name = "position" };
                dynob.AddProperty(positions[i]);
                dynob.AddProperty(new FloatProperty { Name = "speed", Value = 10 });
                // Both followers start at the default position, on the target, which is itself
                // left at its default.
                followers[i] = new FollowMovement { FollowPosition = target };
                dynob.AddModifier(followers[i]);
                dynob.Initialize();
                followers[i].OnStart();
            }

            followers[0].Update(16.6f);
            followers[1].Update(16.6f);
            followers[0].OnEnd();
            followers[1].OnEnd();
            // The follower already on the target stays exactly at zero; a NaN would fail this
            // equality.
            Assert.Equal(Vector3.Zero, positions[0].Value);
            // The later follower is pushed off the earlier one.
            Assert.True(positions[1].Value.X < 0, positions[1].Value.ToString());
        }

        [Fact]
        public void RandomMovementCopyKeepsItsLevelParameters()
        {
            // These globals make the playfield 0 to 10 on both axes, in the process-wide
            // GlobalProperties.
            GlobalProperties.Instance.AddProperty(new Vector2Property { Name = "playfieldMin" });
            GlobalProperties.Instance.AddProperty(new Vector2Property { Name = "playfieldMax", Value = new Vector2(10, 10) });
            ParameterArray level = new ParameterArray();
            level.List.Add(new InstanceParameter { name = "stepSizeSlow", value = 0.25f });
            RandomMovement original = new RandomMovement();
            original.AddParameter(new InstanceParameter { type = typeof(ParameterArray), value = level });

            Dynob dynob = new Dynob();
            Vector2Property position = new Vector2Property { Name = "position" };
            dynob.AddProperty(position);
            dynob.AddProperty(new IntProperty { Name = "currentLevel" });
            // The clone is taken before it joins a dynob, so it must carry the level parameter
            // array over from the original.
            Modifier copy = original.Clone();
            dynob.AddModifier(copy);
            dynob.Initialize();

            // One slow step up from the middle of the playfield.
            copy.Update(0);
            // 7.5 is the middle 5 plus 2.5, a quarter of the 10-wide playfield.
            Assert.Equal(new Vector2(7.5f, 7.5f), position.Value);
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
            // The position after 4900 ms in total depends on the default path looping.
            movement.Update(2800 + 1400);
            Assert.Equal(new Vector2(250, 450), position.Value);
        }

        [Fact]
        public void Curve2DTangentsFollowNeighboursAndEndsHold()
        {
            Curve2D curve = new Curve2D();
            // Keys are (time, x, y): (0, 0, 5), (1, 1, 5) and (3, 6, 5).
            curve.addKey(0, 0, 5);
            curve.addKey(1, 1, 5);
            curve.addKey(3, 6, 5);
            curve.SetTangents();

            // dv = 6 over dt = 3, scaled by the one and two time units on each side.
            Assert.Equal(2f, curve.curveX.Keys[1].TangentIn, 4);
            // 6 / 3 = 2 per time unit, times 1 unit before the key gives 2 and times 2 units after
            // gives 4. Y stays at 5, so its tangent is 0.
            Assert.Equal(4f, curve.curveX.Keys[1].TangentOut, 4);
            Assert.Equal(0f, curve.curveY.Keys[1].TangentOut);
            Assert.Equal(3f, curve.Duration);
            // Times past either end hold the last or first key: (6, 5) and (0, 5).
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
            // 12.5 is a quarter of the way from 10 to 20, so x goes a quarter of the way from 0 to
            // 4. At 25, a quarter of the way from 20 to 40, y goes a quarter of the way from 0 to
            // 8, giving 2.
            Assert.Equal(new Vector3(1, 0, 0), sampler.GetSample(12.5f));
            Assert.Equal(new Vector3(4, 2, 0), sampler.GetSample(25));
            Assert.Equal(new Vector3(4, 8, 0), sampler.GetSample(50));
        }
    }
}
