/*
 * Turns left-button mouse drags into camera moves: left Shift pans eye and look-at together in X
 * and Y, left Alt moves both along Z, and left Control orbits the eye around the fixed look-at
 * point. Update must run once per frame, as each delta is measured from the mouse state saved on
 * the previous call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Zennetor.Graphics;
namespace Zennetor.Navigation
{
    /// <summary>
    /// This is a simple viewer control
    /// </summary>
    public class ViewerControls
    {
        private Camera m_camera;

        
        
        
        //keyboard mouse variables
        private MouseState m_prevMouse;


        public float m_panScale = 0.001f;
        public float m_zoomScale = 0.001f;
        private float m_rotationScale = 0.1f;

        public ViewerControls(Camera camera)
        {
            m_camera = camera;
            m_prevMouse = Mouse.GetState();
        }


        public void Update(float gameTime)
        {
            MouseState curMouse = Mouse.GetState();
            // Requiring the button on both frames means the frame of the initial press yields no
            // movement.
            if (curMouse.LeftButton == ButtonState.Pressed && m_prevMouse.LeftButton == ButtonState.Pressed)
            {
                // Dragging 10 pixels right gives xMovement -10; dragging 10 pixels down gives
                // yMovement +10.
                float xMovement = (float)(m_prevMouse.X - curMouse.X);
                float yMovement = (float)(curMouse.Y - m_prevMouse.Y);

                KeyboardState keyState = Keyboard.GetState();
                // Shift wins over Alt and Control because the checks are nested.
                if (keyState.IsKeyDown(Keys.LeftShift))
                {
                    //Pan the eye and look at points slightly
                    m_camera.EyePosition = m_camera.EyePosition + new Vector3((xMovement * m_panScale), (yMovement * m_panScale), 0);
                    m_camera.LookAt = m_camera.LookAt + new Vector3((xMovement * m_panScale), (yMovement * m_panScale), 0);
                    m_camera.UpdateViewMatrix();

                }
                else
                {
                    if (keyState.IsKeyDown(Keys.LeftAlt))
                    {
                        m_camera.EyePosition = m_camera.EyePosition - new Vector3(0, 0, (yMovement * m_zoomScale));
                        m_camera.LookAt = m_camera.LookAt - new Vector3(0, 0, (yMovement * m_zoomScale));
                        m_camera.UpdateViewMatrix();
                    }
                    else
                    {

                        if (Keyboard.GetState().IsKeyDown(Keys.LeftControl))
                        {
                            Vector3 look = m_camera.LookAt - m_camera.EyePosition;

                            // Rotates the eye-to-target vector and rebuilds the eye from the
                            // unchanged target; with rotationScale 0.1, a 10-pixel drag right
                            // rotates by 1 radian about Y.
                            Matrix T = Matrix.CreateRotationY(-xMovement * m_rotationScale) * Matrix.CreateRotationX(yMovement * m_rotationScale);
                            look = Vector3.Transform(look, T);
                            m_camera.EyePosition = m_camera.LookAt - look;
                            m_camera.UpdateViewMatrix();
                        }

                    }

                }
            }

            // Keep track of the old mouse  position
            m_prevMouse = curMouse; 
        }




    }
}
