/*
 * Shows a named picture through the GUI, clears the screen to black every frame, and ends itself
 * on a Space, gamepad A or gamepad B press. Initialize must be called before the state ends,
 * because OnEnd restores the camera stereo mode saved there before it hides the picture's dialog.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Zennetor;

namespace Lingolu
{
    public class DisplayPictureState : GameState
    {
        /// <summary>
        /// Each flag starts true so that a key or button still held from the previous screen is
        /// ignored; a press counts only after that input has been seen up once.
        /// </summary>
        private bool m_waitKeyUp = true;
        private bool m_waitAButtonUp = true;
        private bool m_waitBButtonUp = true;

        private int m_dialogId;

        private Zennetor.Graphics.Camera m_camera;
        private StereoViewMode m_originalStereoMode;

        public DisplayPictureState(string pictureName)
        {
            m_dialogId = GuiManager.Instance.ShowPicture(pictureName);
        }

        public void Initialize(Zennetor.Graphics.Camera camera)
        {
            m_camera = camera;
            m_originalStereoMode = camera.StereoMode;
        }

        public override void Update(float gameTime)
        {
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

            if ((!m_waitKeyUp && Keyboard.GetState().IsKeyDown(Keys.Space)) || (!m_waitAButtonUp && GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.A)) || (!m_waitBButtonUp && GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.B)))
            {
                Active = false;
            }
        }

        public override void OnEnd() 
        {
            m_camera.StereoMode = m_originalStereoMode;
            // An id of 0 means no dialog is shown; resetting it stops a second OnEnd from hiding
            // the dialog again.
            if (m_dialogId != 0)
            {
                GuiManager.Instance.HideDialog(m_dialogId);
                m_dialogId = 0;
            }
            base.OnEnd();
        }

        public override void Draw(GraphicsDeviceManager graphics, Zennetor.Graphics.Camera camera)
        {
            // Clears colour and depth to black; the picture itself is not drawn in this method.
            graphics.GraphicsDevice.Clear(ClearOptions.DepthBuffer | ClearOptions.Target, new Color(0, 0, 0), 1.0f, 0);
        }
    }
}
