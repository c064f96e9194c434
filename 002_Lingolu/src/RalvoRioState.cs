/*
 * Plays a logo intro: the logo grows from zero to its initial scale, fades in and moves from Z 0.5
 * to 0.8 over 3000, then a dialog and a camera shake appear once. Update starts the state itself
 * if OnStart has not run. It takes as player the first pad pressing A or B, and clears Active on
 * the first armed Space, A or B press. OnEnd hides the dialog and stops the intro sound.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Zennetor;
using Zennetor.Graphics;

namespace Lingolu
{
	public class RalvoRioState : GameState
	{
		Dynob m_logo;
		private bool m_initialized;
		private float m_lastTime = 0.0f;
		private float m_runningTime = 0.0f;
		private bool m_waitKeyUp = true;
		private bool m_waitAButtonUp = true;
		private bool m_waitBButtonUp = true;
		private bool m_shakeEffect = true;
		private Vector3 m_targetScale = Vector3.Zero;
		private int m_infoDialogId = 0;

		private FloatProperty m_alpha;
		Vector3Property m_position;
		Vector3Property m_scale;
		QuaternionProperty m_rotation;

		public RalvoRioState()
		{
			m_logo = DynobFactory.Instance.Create ("ralvorio");
			m_logo.Initialize ();

			m_position = (Vector3Property)m_logo.GetPropertyByName ("position");
			m_scale = (Vector3Property)m_logo.GetPropertyByName ("scale");
			m_rotation = (QuaternionProperty)m_logo.GetPropertyByName ("rotation");
			m_alpha = (FloatProperty)m_logo.GetPropertyByName ("alpha");
			// The scale after Initialize becomes the end size, and the logo starts at zero scale.
			m_targetScale = m_scale.Value;
			m_scale.Value = Vector3.Zero;
		}

		public override void OnStart (float gameTime)
		{
			base.OnStart (gameTime);

			m_lastTime = 0;
			m_runningTime = 0;
			m_shakeEffect = true;

			m_waitAButtonUp = true;
			m_waitBButtonUp = true;
			m_waitKeyUp = true;

			SoundManager.Instance.PlayRalvoRio();

			m_initialized = true;
		}

		public override void OnEnd ()
		{
			// 0 means no dialog was shown.
			if (m_infoDialogId != 0)
			{
				GuiManager.Instance.HideDialog(m_infoDialogId);
			}

			SoundManager.Instance.StopRalvoRio();
			
			base.OnEnd ();
		}

		/// <summary>
		/// Perform one game step.
		/// </summary>
		/// <param name="gameTime">Time value.</param>
		public override void Update(float gameTime)
		{
			if (!m_initialized)
				OnStart (gameTime);
			
			// 0 marks the first frame after a start, which yields a step of 0.
			if (m_lastTime == 0)
				m_lastTime = gameTime;
			var deltaT = gameTime - m_lastTime;
			m_lastTime = gameTime;

			m_runningTime += deltaT;

			// Check for key presses
			for(PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
			{
				// The first pad from One to Four holding A or B becomes the player index that the
				// checks below read.
				GamePadButtons gamePadButtons = GamePad.GetState (playerIndex).Buttons;
				if (gamePadButtons.A == ButtonState.Pressed)
				{
					PlayerInfo.Instance.Index = playerIndex;
					break;
				}
				if (GamePad.GetState (playerIndex).Buttons.B == ButtonState.Pressed)
				{
					PlayerInfo.Instance.Index = playerIndex;
					break;
				}
			}

			float fadeDuration = 3000.0f;
			float timeFactor = m_runningTime / fadeDuration;
			// Z is capped at 0.8 from 3000 on; at 1500, Z is 0.65 and the scale is half the
			// target.
			float targetZ = 0.5f + 0.3f * timeFactor;
			targetZ = System.Math.Min(targetZ, 0.8f);
			m_position.Value = new Vector3(0.5f, 0.2f, targetZ);

			float progress = m_runningTime / fadeDuration;
			progress = System.Math.Min(1.0f, progress);
			m_scale.Value = new Vector3(m_targetScale.X, m_targetScale.Y, m_targetScale.Z) * progress;
			
			// Alpha follows the same clamped progress, reshaped by Bias.
			m_alpha.Value = Extensions.Bias(progress, 0.2f);

			// Shown once per start, when the fade has ended. m_shakeEffect blocks any repeat.
			if ((m_runningTime > fadeDuration) && m_shakeEffect)
			{
				m_infoDialogId = GuiManager.Instance.ShowDialog("http://www.studio.example  -  Brings Virtual Reality to your Home", new Vector3(0.0f,-0.125f,0.0f));

				var shakeMagnitude = System.Math.Abs(0.8f);
				var cameraShake = new CameraShake(400, shakeMagnitude);
				EffectEventManager.Instance.AddEffectEvent(cameraShake);
				m_shakeEffect = false;
			}

			// Wait for all keys to be cleared before arming this
			if (Keyboard.GetState().IsKeyUp(Keys.Space))
			{
				m_waitKeyUp = false;
			}
			if (GamePad.GetState (PlayerInfo.Instance.Index).IsButtonUp (Buttons.A))
			{
				m_waitAButtonUp = false;
			}
			if (GamePad.GetState (PlayerInfo.Instance.Index).IsButtonUp (Buttons.B))
			{
				m_waitBButtonUp = false;
			}
			// Each press counts only if its key or button was seen up since OnStart, so a press
			// carried over from the last state does not end this one.
			if ((!m_waitKeyUp && Keyboard.GetState().IsKeyDown(Keys.Space)) ||
				(!m_waitAButtonUp && GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.A)) ||
				(!m_waitBButtonUp && GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.B)))
			{
				// Go back to the menu!
				Active = false;
			}

			// Update obstacles
			m_logo.UpdateValue(gameTime);
		}

		/// <summary>
		/// Perform one draw operation.
		/// </summary>
		public override void Draw(GraphicsDeviceManager graphics, Camera camera)
		{
			m_logo.Draw(graphics, camera);
		}
	}
}
