using System;
using Microsoft.Xna.Framework;
using Xunit;
using Zennetor;
using ZennetorWin.Editor;

namespace ZennetorWin.Tests
{
    /// <summary>
    /// Keys of the track editor on a Path3DMovement. TrackEditorControl is a WinForms control, so
    /// the tests make the calls it makes on Key, Track and the path themselves.
    /// </summary>
    public class KeyTests
    {
        private static Quaternion Rotation(float x, float y, float z, float degrees)
        {
            return Quaternion.CreateFromAxisAngle(new Vector3(x, y, z), MathHelper.ToRadians(degrees));
        }

        private static void AssertRotation(Quaternion expected, Quaternion actual)
        {
            Assert.True(Math.Abs(Quaternion.Dot(expected, actual)) > 0.99999f, expected + " != " + actual);
        }

        // Position keys as (time, x, y, z).
        private static readonly Vector4 First = new Vector4(0, 0, 0, 0);
        private static readonly Vector4 Middle = new Vector4(1, 1.256f, -3, 0);
        private static readonly Vector4 Last = new Vector4(2, 4, 4, 4);

        // A path as the level XML loads it, with rotation keys at 0, 1 and 2 seconds. A path
        // loaded with the edited keys shows what an edited path must evaluate to.
        private static Path3DMovement LoadPath(params Vector4[] positionKeys)
        {
            Path3DMovement path = new Path3DMovement();
            foreach (Vector4 key in positionKeys)
            {
                path.AddParameter(new InstanceParameter { name = "PositionKey", value = key });
            }
            for (int i = 0; i < 3; ++i)
            {
                path.AddParameter(new InstanceParameter { name = "RotationKey", value = Rotation(0, 0, 1, 90 * i) });
                path.AddParameter(new InstanceParameter { name = "RotationKeyTime", value = (float)i });
            }
            return path;
        }

        // The tracks TrackEditorControl.RegisterModifier builds: one key a curve entry, Index its
        // place there, Tag the rotation segment.
        private static Track BuildTrack(Path3DMovement path, Track.TrackType type)
        {
            Track track = new Track { Tag = path, Type = type };
            for (int i = 0; i < 3; ++i)
            {
                QuatCurveSegment segment = path.RotationCurve.QuaternionCurve[i];
                float time = type == Track.TrackType.Position ? path.XPath.Keys[i].Position : segment.Time;
                track.Keys.Add(new Key(time) { Index = i, Track = track, Tag = segment });
            }
            return track;
        }

        [Fact]
        public void KeysShowAndTakeTheirValuesAsText()
        {
            Path3DMovement path = LoadPath(First, Middle, Last);
            Key position = BuildTrack(path, Track.TrackType.Position).Keys[1];
            Key rotation = BuildTrack(path, Track.TrackType.Rotation).Keys[1];

            // Two decimals at most, and the rotation as axis and degrees.
            Assert.Equal("1.26, -3, 0", position.ToString());
            Assert.Equal("0, 0, 1, 90", rotation.ToString());

            // SetFromString answers whether the text failed.
            Assert.False(position.SetFromString("7, 8.5, -9"));
            Assert.False(rotation.SetFromString("0, 1, 0, 180"));
            Assert.Equal(new Vector3(7, 8.5f, -9), path.EvaluatePosition(1));
            Assert.Equal(LoadPath(First, new Vector4(1, 7, 8.5f, -9), Last).EvaluatePosition(0.5f), path.EvaluatePosition(0.5f));
            AssertRotation(Rotation(0, 1, 0, 180), path.RotationCurve.Evaluate(1));
            Assert.Equal("7, 8.5, -9", position.ToString());
            Assert.Equal("0, 1, 0, 180", rotation.ToString());
        }

        [Fact]
        public void BadTextReportsFailureAndChangesNoKey()
        {
            Path3DMovement path = LoadPath(First, Middle, Last);
            Key position = BuildTrack(path, Track.TrackType.Position).Keys[1];
            Key rotation = BuildTrack(path, Track.TrackType.Rotation).Keys[1];

            Assert.True(position.SetFromString("7, 8"));
            Assert.True(position.SetFromString("7, x, 9"));
            Assert.True(rotation.SetFromString("0, 1, 0"));
            Assert.Equal("1.26, -3, 0", position.ToString());
            Assert.Equal("0, 0, 1, 90", rotation.ToString());
        }

        [Fact]
        public void KeysInsertedOutOfOrderEditTheirOwnCurveEntries()
        {
            Path3DMovement path = LoadPath(First, Middle, Last);
            Track track = BuildTrack(path, Track.TrackType.Position);

            // Control-clicks at 1.5 s and then 0.5 s, as TrackEditorControl.KlickedOnTrack adds
            // them: the curve entry at the current position on each axis, then the key.
            Key late = null;
            foreach (float time in new[] { 1.5f, 0.5f })
            {
                Vector3 pos = path.EvaluatePosition(time);
                path.XPath.Keys.Add(new CurveKey(time, pos.X));
                path.YPath.Keys.Add(new CurveKey(time, pos.Y));
                path.ZPath.Keys.Add(new CurveKey(time, pos.Z));
                Key key = new Key(time) { Track = track };
                track.InsertKey(key);
                late = late ?? key;
            }

            Assert.Equal(new[] { 0f, 0.5f, 1f, 1.5f, 2f }, track.Keys.ConvertAll(k => k.Time));
            Assert.Equal(2f, track.Length());
            // The key added first moved up one place, and its text still edits its own entry.
            late.SetFromString("7, 8, 9");
            Assert.Equal(new Vector3(7, 8, 9), path.EvaluatePosition(1.5f));
            Assert.Equal("1.26, -3, 0", track.Keys[2].ToString());
        }

        [Fact]
        public void MovedKeysTakeTheirValuesToTheNewTime()
        {
            Path3DMovement path = LoadPath(First, Middle, Last);
            Key position = BuildTrack(path, Track.TrackType.Position).Keys[1];
            Key rotation = BuildTrack(path, Track.TrackType.Rotation).Keys[1];

            // As a drag or the time box does: Time between the neighbours, then SetNewPosition.
            position.Time = 1.5f;
            position.SetNewPosition();
            rotation.Time = 1.5f;
            rotation.SetNewPosition();

            Assert.Equal(new[] { 0f, 1.5f, 2f }, Array.ConvertAll(new[] { 0, 1, 2 }, i => path.ZPath.Keys[i].Position));
            Assert.Equal(new Vector3(1.256f, -3, 0), path.EvaluatePosition(1.5f));
            // The path runs as smoothly through the moved key as one loaded with it there.
            Assert.Equal(LoadPath(First, new Vector4(1.5f, 1.256f, -3, 0), Last).EvaluatePosition(0.75f), path.EvaluatePosition(0.75f));
            Assert.Equal("1.26, -3, 0", position.ToString());
            AssertRotation(Rotation(0, 0, 1, 90), path.RotationCurve.Evaluate(1.5f));
        }

        [Fact]
        public void DeletedKeysLeaveEveryCurve()
        {
            Path3DMovement path = LoadPath(First, Middle, Last);
            Key position = BuildTrack(path, Track.TrackType.Position).Keys[1];
            Key rotation = BuildTrack(path, Track.TrackType.Rotation).Keys[1];
            QuatCurveSegment segment = path.RotationCurve.QuaternionCurve[1];

            position.Deleted();
            rotation.Deleted();

            Assert.All(new[] { path.XPath, path.YPath, path.ZPath }, c => Assert.Equal(2, c.Keys.Count));
            Assert.Equal(LoadPath(First, Last).EvaluatePosition(1), path.EvaluatePosition(1));
            Assert.DoesNotContain(segment, path.RotationCurve.QuaternionCurve);
        }
    }
}
