/*
 * Shows a "wear glasses" picture, then a welcome picture, and ends the state on the second
 * confirm. A confirm is a fresh Space press or a press of A on the selected gamepad. On the first
 * screen, the first gamepad found with A or B down becomes PlayerInfo's active pad. Backspace or B
 * on that screen exits the game. The constructor shows the first picture, so the GUI manager must
 * be ready before construction. OnEnd restores the stereo mode that Initialize saved and hides
 * whichever picture remains.
 */
using System;
using Zennetor;
using Zennetor.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Lingolu
{
	public class WearGlassesState : GameState
	{
		public WearGlassesState()
		{
			m_initialized = true;
			m_wearGlassesId = GuiManager.Instance.ShowPicture("wear_glasses");
		}

		public void Initialize(Camera camera, VRGame game)
		{
			m_game = game;
			m_camera = camera;
			m_originalStereoMode = camera.StereoMode;
		}
		
		public override void Update(float gameTime)
		{
			if(!m_initialized)
			{
				m_lastTime = gameTime;
			}
			
			// dt is the time since the previous Update. m_lastTime starts at 0, so the first dt
			// equals gameTime.
			var dt = (gameTime - m_lastTime);
			m_lastTime = gameTime;
			
			m_runningTime += dt;
			
			var keyboardState = Keyboard.GetState();
			if(keyboardState.IsKeyUp(Keys.Space))
				m_waitKeyUp = false;
			
			if(GamePad.GetState(PlayerInfo.Instance.Index).IsButtonUp(Buttons.A))
				m_waitAButtonUp = false;
			
			if(!m_isWelcome)
			{
				// Pads are checked in enum order, and the break keeps the first pad found. If pads
				// Two and Four both hold A, Two is chosen.
				foreach (PlayerIndex playerIndex in Enum.GetValues(typeof(PlayerIndex)))
				{
					GamePadButtons gamePadButtons = GamePad.GetState(playerIndex).Buttons;
					if(gamePadButtons.A == ButtonState.Pressed)
					{
						PlayerInfo.Instance.Index = playerIndex;
						break;
					}
					// A pad pressing B is selected here too. The check further down then sees B on
					// that same pad in this frame and exits the game.
					if(GamePad.GetState(playerIndex).Buttons.B == ButtonState.Pressed)
					{
						PlayerInfo.Instance.Index = playerIndex;
						break;
					}
				}
			}
			
			var next = false;
			if(!m_waitKeyUp)
			{
				if(Keyboard.GetState().IsKeyDown(Keys.Space))
				{
					next = true;
				}
			}
			
			if(!next && m_waitAButtonUp == false)
			{
				if(GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.A))
				{
					next = true;
				}
			}

			if(next)
			{
				if(m_isWelcome)
				{
					Active = false;
				}
				else
				{
					// Re-arming both waits means the press that left the first screen must be
					// released before the welcome screen can be dismissed.
					m_waitKeyUp = true;
					m_waitAButtonUp = true;
					m_isWelcome = true;
					GuiManager.Instance.HideDialog(m_wearGlassesId);
					m_wearGlassesId = 0;
					m_welcomeId = GuiManager.Instance.ShowPicture("welcome_s");
				}
			}
			
			if(Keyboard.GetState().IsKeyDown(Keys.Back) || GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.B))
			{
				// Once the welcome picture shows, Backspace and B are ignored.
				if(!m_isWelcome)
				{
					m_game.Exit();
				}
			}
		}
		
		public override void OnEnd()
		{
			m_camera.StereoMode = m_originalStereoMode;

			if(m_wearGlassesId != 0)
				GuiManager.Instance.HideDialog(m_wearGlassesId);
			m_wearGlassesId = 0;
			
			if(m_welcomeId != 0)
				GuiManager.Instance.HideDialog(m_welcomeId);
			m_welcomeId = 0;

			base.OnEnd();
		}
		
		public override void Draw(GraphicsDeviceManager graphics, Camera camera)
		{
		}
		
		private float m_lastTime;
		private float m_runningTime;
		
		private bool m_initialized;
		private bool m_waitKeyUp = true;
		private bool m_waitAButtonUp = true;

		private int m_wearGlassesId = 0;
		private int m_welcomeId = 0;
		private bool m_isWelcome = false;

		private VRGame m_game = null;
		private Camera m_camera;
		private StereoViewMode m_originalStereoMode;

	}
	
}
