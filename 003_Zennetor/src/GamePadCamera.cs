/*
 * Lets the player tune stereo camera settings from the gamepad on each Update. The left and right
 * shoulder buttons step the eye distance down or up, clicking the right stick swaps the left and
 * right eye images, and the difference between the triggers sets the eye position's X offset. Each
 * button has a wait flag that is set when it acts and cleared only on release, so holding a button
 * acts once rather than on every frame.
 */
using Zennetor.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;

namespace Zennetor
{
    /// <summary>
    /// A class that allows to quickly adapt camera parameters (e.g. the eye distance)
    /// to more naturally match the player's size.
    /// </summary>
    public class GamePadCamera
    {
        private Camera m_camera;

        /// <summary>
        /// Starts true so that a right stick already held down when this object is created does not
        /// swap the eyes until it has been released once.
        /// </summary>
        private bool m_waitRTSUp = true;

        private bool m_waitLBUp;

        private bool m_waitRBUp;

        private VRGame m_game;


        public GamePadCamera(Camera camera, VRGame game)
        {
            m_camera = camera;
            m_game = game;
        }


        public void Update(float gameTime)
        {
            GamePadState state = GamePad.GetState(PlayerInfo.Instance.Index);
            GamePadButtons buttons = state.Buttons;

            if (buttons.LeftShoulder == ButtonState.Pressed)
            {
                if (!m_waitLBUp)
                {
                    m_waitLBUp = true;
                    // Steps down by 0.005 but never below 0.01; for example 0.012 becomes 0.01,
                    // not 0.007.
                    m_camera.EyeDistance = Math.Max(0.01f, m_camera.EyeDistance - 0.005f);
                }
            }
            else
            {
                m_waitLBUp = false;
            }


            state = GamePad.GetState(PlayerInfo.Instance.Index);
            buttons = state.Buttons;

            if (buttons.RightShoulder == ButtonState.Pressed)
            {
                if (!m_waitRBUp)
                {
                    m_waitRBUp = true;
                    // Steps up by 0.005 but never above 0.2; for example 0.198 becomes 0.2.
                    m_camera.EyeDistance = Math.Min(0.2f, m_camera.EyeDistance + 0.005f);
                }
            }
            else
            {
                m_waitRBUp = false;
            }

            // switch Right/Left eye around
            state = GamePad.GetState(PlayerInfo.Instance.Index);
            buttons = state.Buttons;
            if (buttons.RightStick == ButtonState.Pressed)
            {
                if (!m_waitRTSUp)
                {
                    m_waitRTSUp = true;
                    m_game.RenderWindow.SwitchLeftRight = !m_game.RenderWindow.SwitchLeftRight;
                }
            }
            else
            {
                m_waitRTSUp = false;
            }

            float left = GamePad.GetState(PlayerInfo.Instance.Index).Triggers.Left;
            float right = GamePad.GetState(PlayerInfo.Instance.Index).Triggers.Right;
            // XNA trigger values run from 0 to 1, so the difference lies in -1 to 1 and the scaled
            // change in -0.1 to 0.1; right 1.0 and left 0.5 give an X of 0.05.
            float change = (right - left);
            change *= 0.1f;

            // X is replaced rather than accumulated, so releasing both triggers puts it back at 0.
            m_camera.EyePosition = new Vector3(change, m_camera.EyePosition.Y, m_camera.EyePosition.Z);
        }
    }
}
