/*
 * Shows the player's rank for levels 1 to 30 in two columns, plus total score and player rank, as
 * three GUI dialogs, and ends the state on a fresh press of Space, gamepad A or gamepad B.
 * Initialize must run before OnEnd, because OnEnd restores the camera stereo mode captured there.
 * OnStart creates the dialogs and keeps their ids. OnEnd hides every id that is not zero and then
 * zeroes it, so a second OnEnd hides nothing again. Draw is empty, so all visible content comes
 * from the dialogs.
 */
using Zennetor;
using Zennetor.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Text;

namespace Lingolu
{
	public class RankingState : GameState
	{
		public void Initialize(Camera camera)
		{
			m_camera = camera;
			m_originalStereoMode = camera.StereoMode;
		}

		public override void OnStart(float gameTime)
		{
			base.OnStart(gameTime);

			StringBuilder text = new StringBuilder();
			// Rank lookups are zero-based: index i is shown as level i+1, so this column lists
			// levels 1 to 15 and the next one lists 16 to 30.
			for(int i = 0; i < 15; ++i)
			{
				text.Append("Level "+(i+1).ToString()+": "+Advancement.Instance.GetLevelRankString(i)+"\n");
			}
			m_dialogId1 = GuiManager.Instance.ShowDialog(text.ToString(), new Vector3(-0.1f,-0.02f,0f), 0.9f, new Vector3(0f,1f,0f));

			text = new StringBuilder();
			for(int i = 15; i < 30; ++i)
			{
				text.Append("Level "+(i+1).ToString()+": "+Advancement.Instance.GetLevelRankString(i)+"\n");
			}
			m_dialogId2 = GuiManager.Instance.ShowDialog(text.ToString(), new Vector3(0.1f,-0.02f,0f), 0.9f, new Vector3(0f,1f,0f));

			m_dialogId3 = GuiManager.Instance.ShowDialog("Total Score: "+Advancement.Instance.GetPlayerScore().ToString()+"   Player Rank: "+Advancement.Instance.GetPlayerRankString(), new Vector3(0f,0.122f,0f), 1f, new Vector3(0f,1f,0f));
		}

		public override void Update(float gameTime)
		{
			var keyboardState = Keyboard.GetState();
			// Each wait flag starts true, so a key or button already held when the state starts
			// does not close it. The input must first be seen up in some frame. The flags are
			// never set back to true, so after that any press ends the state.
			if(keyboardState.IsKeyUp(Keys.Space))
				m_waitKeyUp = false;
			
			if(GamePad.GetState(PlayerInfo.Instance.Index).IsButtonUp(Buttons.A))
				m_waitAButtonUp = false;
			
			if(GamePad.GetState(PlayerInfo.Instance.Index).IsButtonUp(Buttons.B))
				m_waitBButtonUp = false;
			
			if(!m_waitKeyUp && Keyboard.GetState().IsKeyDown(Keys.Space))
				Active = false;
			
			if(!m_waitAButtonUp)
			{
				if(GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.A))
				{
					Active = false;
				}
			}

			if(!m_waitBButtonUp)
			{
				if(GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.B))
				{
					Active = false;
				}
			}
		}
		
		public override void OnEnd()
		{
			m_camera.StereoMode = m_originalStereoMode;

			if(m_dialogId1 != 0) GuiManager.Instance.HideDialog(m_dialogId1);
			m_dialogId1 = 0;
			
			if(m_dialogId2 != 0) GuiManager.Instance.HideDialog(m_dialogId2);
			m_dialogId2 = 0;

			if(m_dialogId3 != 0) GuiManager.Instance.HideDialog(m_dialogId3);
			m_dialogId3 = 0;

			base.OnEnd();
		}
		
		public override void Draw(GraphicsDeviceManager graphics, Camera camera)
		{
		}
		
		private bool m_waitKeyUp = true;
		private bool m_waitAButtonUp = true;
		private bool m_waitBButtonUp = true;

		/// <summary>
		/// Zero marks that no dialog id is held; OnEnd relies on this to skip hiding.
		/// </summary>
		private int m_dialogId1 = 0;
		private int m_dialogId2 = 0;
		private int m_dialogId3 = 0;

		private Camera m_camera;
		private StereoViewMode m_originalStereoMode;

	}
	
}
