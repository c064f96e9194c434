/*
 * Moves and tilts the owning object from keyboard and gamepad input. Each Update shifts the
 * position in X, and in Z too when stereo gameplay is on, and clamps it inside the playground. It
 * then turns two tilt angles, kept from frame to frame and clamped, into the object's rotation and
 * the global player rotation. Initialize must run before Update, because Update uses the
 * properties and bounds that Initialize caches. AddParameter changes the step sizes from instance
 * parameters.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;

namespace Zennetor
{
    class Controller3DXZ : Modifier
    {

        /// <summary>
        /// Cached by Initialize and written back once per Update after clamping; the object's scale
        /// property, by contrast, is looked up again every frame.
        /// </summary>
        private Vector3Property m_position;
        private FloatProperty m_boundingRadius;

        /// <summary>
        /// Used two ways: as a fixed per-frame step for key movement, and multiplied by the scaled
        /// time interval for key rotation.
        /// </summary>
        private float m_keyStep;
        /// <summary>
        /// Multiplies the raw time interval before it drives stick movement and key rotation.
        /// </summary>
        private float m_padScale;
        /// <summary>
        /// Starts at zero, so the first Update's interval is the whole time value passed in.
        /// </summary>
        private float m_lastTime = 0.0f;

        //Player bounding
        private Vector3 m_boundMin;
        /// <summary>
        /// Playground bounds read once in Initialize; later changes to the global properties are
        /// not seen.
        /// </summary>
        private Vector3 m_boundMax;
        /// <summary>
        /// Full world extent per axis, worldMax minus worldMin, used to express the object's
        /// half-size in playground units.
        /// </summary>
        private Vector3 m_worldScale;

        //Rotation controller
        private QuaternionProperty m_rotation;
        /// <summary>
        /// Global property that receives the clamped angles as (x, z) so other code can read the
        /// player's tilt.
        /// </summary>
        private Vector2Property m_playerRotation;
        private float m_xRotAngle = 0.0f;
        private float m_zRotAngle = 0.0f;
        /// <summary>
        /// Tilt limit in radians, since CreateFromAxisAngle takes radians; 0.15 is about 8.6
        /// degrees.
        /// </summary>
        private float m_rotMaxAngle = 0.15f;
        /// <summary>
        /// Becomes true the first time the right stick is deflected and is never cleared in this
        /// class.
        /// </summary>
        private bool m_usePad = false;

        public Controller3DXZ() 
        {
            m_keyStep = 0.007f;
            m_padScale = 0.1f;
        }

        /// <summary>
        /// Each lookup result is cast directly, so a missing or differently typed property makes
        /// the cast throw or leaves a null that fails later in Update.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            m_position = (Vector3Property)dynob.GetPropertyByName("position");
            m_rotation = (QuaternionProperty)dynob.GetPropertyByName("rotation");
            m_playerRotation = (Vector2Property)GlobalProperties.Instance.GetPropertyByName("playerRotation");
            m_boundingRadius = (FloatProperty)dynob.GetPropertyByName("boundingRadius");
            
            m_boundMin = ((Vector3Property)GlobalProperties.Instance.GetPropertyByName("playgroundMin")).Value;
            m_boundMax = ((Vector3Property)GlobalProperties.Instance.GetPropertyByName("playgroundMax")).Value;
            Vector3 worldMin = ((Vector3Property)GlobalProperties.Instance.GetPropertyByName("worldMin")).Value;
            Vector3 worldMax = ((Vector3Property)GlobalProperties.Instance.GetPropertyByName("worldMax")).Value;
            m_worldScale = worldMax - worldMin;

        }

        public override void Update(float time)
        {
            Vector3 pos = m_position.Value;
            // Example: times 1.0 then 1.2 give an interval of 0.2, which is 0.02 after the 0.1 pad
            // scale.
            float timeInterval = (time - m_lastTime);
            m_lastTime = time;

            timeInterval *= m_padScale;

            // Stick displacement per frame is interval × stick × 0.01; with a scaled interval of 2
            // and stick X of 0.5 that is 0.01.
            float velocity = 0.01f;

            if (Keyboard.GetState().IsKeyDown(Keys.A)) // Move left
                pos.X -= m_keyStep;
            if (Keyboard.GetState().IsKeyDown(Keys.D)) // Move right
                pos.X += m_keyStep;
            // W/S depth movement is only read in stereo gameplay, so in mono play Z changes only
            // through clamping.
            if (VRGame.StereoGamePlay)
            {
                if (Keyboard.GetState().IsKeyDown(Keys.W)) // Move up
                    pos.Z -= m_keyStep;
                if (Keyboard.GetState().IsKeyDown(Keys.S)) // Move down
                    pos.Z += m_keyStep;
            }
            // Controller movement
            if (GamePad.GetState(PlayerInfo.Instance.Index).ThumbSticks.Left.X != 0.0f) // Move left right
                pos.X += timeInterval * GamePad.GetState(PlayerInfo.Instance.Index).ThumbSticks.Left.X * velocity;
            if (VRGame.StereoGamePlay)
            {
                if (GamePad.GetState(PlayerInfo.Instance.Index).ThumbSticks.Left.Y != 0.0f) // Move up down
                    pos.Z -= timeInterval * GamePad.GetState(PlayerInfo.Instance.Index).ThumbSticks.Left.Y * velocity;
            }
            
            // Collission with the arena/scene
            Vector3 userScale = ((Vector3Property)dynob.GetPropertyByName("scale")).Value;
            // Half the object's scale divided by the world extent. For scale 2 on X and a world 10
            // wide, this gives 0.1, so with playgroundMax.X of 1 the position is limited to 0.9.
            Vector3 normalizedBoundingBox = userScale * new Vector3(0.5f);
            normalizedBoundingBox /= m_worldScale;

            // Min is applied before Max on each axis, so if the shrunk range is inverted (object
            // wider than the playground) the lower bound wins.
            pos.X = Math.Min(pos.X, (m_boundMax.X - normalizedBoundingBox.X));
            pos.X = Math.Max(pos.X, (m_boundMin.X + normalizedBoundingBox.X));
            pos.Z = Math.Min(pos.Z, (m_boundMax.Z - normalizedBoundingBox.Z));
            pos.Z = Math.Max(pos.Z, (m_boundMin.Z + normalizedBoundingBox.Z));

            m_position.Value = pos;

            //
            // ROTATION
            //

            if (Keyboard.GetState().IsKeyDown(Keys.Left))
            {
                // Key rotation builds up over frames, with the time step and keyStep as the rate,
                // until the clamp below stops it.
                m_zRotAngle += m_keyStep * timeInterval;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.Right))
            {
                m_zRotAngle -= m_keyStep * timeInterval;
            }

            if (VRGame.StereoGamePlay)
            {
                if (Keyboard.GetState().IsKeyDown(Keys.Up))
                {
                    m_xRotAngle -= m_keyStep * timeInterval;
                }
                if (Keyboard.GetState().IsKeyDown(Keys.Down))
                {
                    m_xRotAngle += m_keyStep * timeInterval;
                }
            }

            // CONTROLLER
            if (GamePad.GetState(PlayerInfo.Instance.Index).ThumbSticks.Right.X != 0.0f || m_usePad == true)
            {
                // Absolute view
                m_zRotAngle = -GamePad.GetState(PlayerInfo.Instance.Index).ThumbSticks.Right.X * m_rotMaxAngle;
                m_usePad = true;
            }
            
            if (VRGame.StereoGamePlay)
            {
                // The same pad-mode flag also takes over the X angle, but only in stereo gameplay.
                if (GamePad.GetState(PlayerInfo.Instance.Index).ThumbSticks.Right.Y != 0.0f || m_usePad == true)
                {
                    // Absolute rotation with clamp
                    m_xRotAngle = -GamePad.GetState(PlayerInfo.Instance.Index).ThumbSticks.Right.Y * m_rotMaxAngle;
                    m_usePad = true;
                }
            }

            // Clamp both angles to plus or minus m_rotMaxAngle, for example 0.2 becomes 0.15. This
            // keeps accumulated key input within range, and the clamped value is also what reaches
            // playerRotation.
            m_zRotAngle = Math.Max(-m_rotMaxAngle, m_zRotAngle);
            m_zRotAngle = Math.Min(m_rotMaxAngle, m_zRotAngle);

            m_xRotAngle = Math.Max(-m_rotMaxAngle, m_xRotAngle);
            m_xRotAngle = Math.Min(m_rotMaxAngle, m_xRotAngle);

            Quaternion zRot = Quaternion.Identity;
            Quaternion xRot = Quaternion.Identity;
            zRot = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, m_zRotAngle);
            xRot = Quaternion.CreateFromAxisAngle(Vector3.UnitX, m_xRotAngle);
            
            // Combined from the Z tilt and the X tilt. Swapping the operands changes the result
            // whenever both angles are nonzero.
            Quaternion quatRot = zRot * xRot;
            m_rotation.Value = quatRot;
            
            m_playerRotation.Value = new Vector2(m_xRotAngle, m_zRotAngle);
        }

        /// <summary>
        /// Unknown names are ignored. Each value is unboxed to bool or float, so a value boxed as
        /// another type, such as double, makes the cast throw. Only Active is also recorded with
        /// AddInitialParameter.
        /// </summary>
        public override void AddParameter(InstanceParameter parameter)
        {
            switch (parameter.name)
            {
                case "Active":
                    Active = (bool)parameter.value;
                    AddInitialParameter(parameter);
                    break;

                case "KeyStep":
                    m_keyStep = (float)parameter.value;
                    break;

                case "PadScale":
                    m_padScale = (float)parameter.value;
                    break;
            }
        }
    }
}
