/*
 * Plays the opening logo animation and ends on a fresh Space, A or B press. Over 2500 ms of
 * accumulated time the logo flies toward the viewer, grows from zero to its configured scale and
 * spins four turns. After that the second object slides in from the left over 500 ms. Elapsed time
 * is built from the differences between successive gameTime values, and the first Update calls
 * OnStart if it has not yet run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Zennetor;

namespace Lingolu
{
    public class SplashScreenState : GameState
    {
        private bool m_waitKeyUp = true;
        private bool m_waitAButtonUp = true;
        private bool m_waitBButtonUp = true;

        private Dynob m_logo;
        private Dynob m_a_game_by;
        /// <summary>
        /// Zero means there was no earlier frame, so the first Update measures an interval of 0.
        /// </summary>
        private float m_lastTime;

        private float m_runningTime;
        private bool m_initialized;

        /// <summary>
        /// The logo's configured scale, captured before the scale is zeroed for the grow-in.
        /// </summary>
        private Vector3 m_targetScale;

        private Vector3Property m_position;
        private Vector3Property m_gameByPosition;
        private Vector3Property m_scale;
        private QuaternionProperty m_rotation;

        public SplashScreenState()
        {
            m_logo=DynobFactory.Instance.Create("logo");
            m_logo.Initialize();
            m_position=(Vector3Property) m_logo.GetPropertyByName("position");
            m_scale=(Vector3Property) m_logo.GetPropertyByName("scale");
            m_rotation=(QuaternionProperty) m_logo.GetPropertyByName("rotation");

            m_position.Value = new Vector3(0.5f, 0.5f, -2f);
          
            m_targetScale = m_scale.Value;
            m_scale.Value = Vector3.Zero;

            m_a_game_by = DynobFactory.Instance.Create("a_game_by");
            m_gameByPosition = (Vector3Property)m_a_game_by.GetPropertyByName("position");
            m_a_game_by.Initialize();

            // Parked at x = -1 until the logo animation has finished.
            m_gameByPosition.Value=new Vector3(-1,0.1f,0.5f);
        }

        public override void OnStart(float gameTime)
        {
            base.OnStart(gameTime);
            m_lastTime = 0;
            m_waitAButtonUp=true;
            m_waitBButtonUp=true;
            m_waitKeyUp=true;
            SoundManager.Instance.PlayLingoluLogo();
            m_initialized = true;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            SoundManager.Instance.StopLingoluLogo();
        }

        public override void Update(float gameTime)
        {
            // OnStart sets m_initialized, so this runs it only once if the state is updated before
            // being started.
            if(!m_initialized)
            {
                OnStart(gameTime);
            }

            if(m_lastTime==0)
            {
                m_lastTime = gameTime;
            }

            float interval = (gameTime-m_lastTime);
            m_lastTime=gameTime;

            m_runningTime += interval;

            float logoDuration = 2500.0f;
            float gameByDuration = 500;

            // LOGO

            float t = m_runningTime/logoDuration;
            // z = -2 + 2.8t, capped at 0.8: at 1250 ms t is 0.5 and z is -0.6; the cap is reached
            // at 2500 ms.
            t = -2 + 2.8f * t;
            t = MathHelper.Min(t, 0.8f);
            m_position.Value = new Vector3(0.5f, 0.5f, t);

            t = m_runningTime / logoDuration;
            t = MathHelper.Min(1, t);
            m_scale.Value = t * m_targetScale;

            // 8π radians is four full turns; once t reaches 1 the rotation is no longer written
            // and keeps its last value.
            if (t < 1)
            {
                Quaternion rotation=Quaternion.CreateFromAxisAngle(Vector3.UnitX,4.0f*2.0f*MathHelper.Pi*t);
                m_rotation.Value = rotation;
            }

            // GAME BY

            if(m_runningTime>logoDuration)
            {
                // x moves from -0.25 to 0.5: 250 ms after the logo ends, t is 0.5 and x is 0.125.
                // On the first such frame it jumps from -1 to about -0.25.
                t = (m_runningTime-logoDuration) / gameByDuration;
                t = MathHelper.Min(1, t);

                m_gameByPosition.Value = new Vector3(-0.25f+0.75f*t, 0.1f, 0.5f);
            }

            // KEY

            KeyboardState keyboardState = Keyboard.GetState();
            if (keyboardState.IsKeyUp(Keys.Space))
            {
                m_waitKeyUp = false;
            }

            GamePadState gamePadState = GamePad.GetState(PlayerInfo.Instance.Index);
            if (gamePadState.IsButtonUp(Buttons.A))
            {
                m_waitAButtonUp = false;
            }

            GamePadState gamePadStateB = GamePad.GetState(PlayerInfo.Instance.Index);
            if (gamePadStateB.IsButtonUp(Buttons.B))
            {
                m_waitBButtonUp = false;
            }

            // Each input counts only after it has been seen released since OnStart, so a press
            // carried over from the previous screen does not skip the splash.
            if ((!m_waitKeyUp && Keyboard.GetState().IsKeyDown(Keys.Space)) || (!m_waitAButtonUp && GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.A)) || (!m_waitBButtonUp && GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.B)))
            {
                Active = false;
            }

            m_a_game_by.UpdateValue(gameTime);
            m_logo.UpdateValue(gameTime);
        }

        public override void Draw(GraphicsDeviceManager graphics, Zennetor.Graphics.Camera camera)
        {
            m_logo.Draw(graphics,camera);
            m_a_game_by.Draw(graphics, camera);
        }
    }
}
