/*
 * Builds a menu with one item per level of a stage and lets the player start one of them.
 * Initialize takes the levels whose ids fall in the stage's range and gives each item an action.
 * That action ends the state on top of the shared stack and pushes a new LingoluLevelState, except
 * for levels above 5 in trial mode. The menu treats item 0 as the current one. OnStart rotates the
 * list so the global "currentLevel" is first, then MenuItemChanged shows that level's rank or a
 * demo notice. A fresh gamepad B press closes the menu.
 */
using Zennetor;
using Zennetor.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Lingolu
{
	public class SelectLevelState : BaseMenuState
	{
		public SelectLevelState(int stage)
		{
			m_stage = stage;
			m_name = "SelectLevelState";
		}

		public override void MenuItemChanged()
		{
			if(m_dialogId != 0)
				GuiManager.Instance.HideDialog(m_dialogId);
			m_dialogId = 0;
			
			if(m_menuItems[0].LevelDesc.LevelId > 5 && SysIndependent.Instance.IsTrialMode())
			{
				m_dialogId = GuiManager.Instance.ShowDialog("Not Available in Demo!", new Vector3(0f,-0.12f,0f), "dialog_frame");
			}
			else
			{
				// The rank index is LevelId-1 because ranks are zero-based, the same way
				// RankingState numbers them.
				m_dialogId = GuiManager.Instance.ShowDialog("Current Ranking: "+Advancement.Instance.GetLevelRankString(m_menuItems[0].LevelDesc.LevelId-1), new Vector3(0f,-0.12f,0f), "dialog_frame");
			}

			base.MenuItemChanged();
		}

		public override void OnStart(float gameTime)
		{
			var currentLevel = ((IntProperty)((GlobalProperties.Instance.GetPropertyByName("currentLevel")))).Value;

			var item = m_menuItems[0];
			// Moves the front item to the back until the current level leads. With items 1..10 and
			// currentLevel 3, two turns give 3..10,1,2. The list must not be empty, and some item
			// must carry currentLevel, or the loop never stops.
			while(item.LevelDesc.LevelId != currentLevel)
			{
				m_menuItems.RemoveAt(0);
				m_menuItems.Add(item);
				item = m_menuItems[0];
			}

			base.OnStart(gameTime);
			// Runs after the rotation, so the dialog describes the item now at the front.
			MenuItemChanged();
			// Re-arms the B wait, so a B held when the menu opens does not close it at once.
			m_waitBButtonUp = true;
		}

		public override void OnEnd()
		{
			base.OnEnd();
			if(m_dialogId != 0)
				GuiManager.Instance.HideDialog(m_dialogId);
			m_dialogId = 0;
		}

		public override void Update(float gameTime)
		{
			if(GamePad.GetState(PlayerInfo.Instance.Index).IsButtonUp(Buttons.B))
				m_waitBButtonUp = false;

			if(!m_waitBButtonUp)
			{
				if(GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.B))
				{
					Active = false;
					// Returning skips base.Update, so the menu handles no more input in the frame
					// it closes.
					return;
				}
			}			

			base.Update(gameTime);
		}

		public void Initialize(ContentManager content, Stack<GameState> stateStack, List<LevelDesc> levels)
		{
			var start = 0;
			var maxLevel = 0;
			// Stage 0 covers ids 1-10, stage 1 covers 11-20 and stage 2 covers 21-30. Any other
			// stage leaves the range at 0-0, which gives no items when ids start at 1.
			if(m_stage == 0)
			{
				start = 1;
				maxLevel = 10;
			}
			else if(m_stage == 1)
			{
				start = 11;
				maxLevel = 20;
			}
			else if(m_stage == 2)
			{
				start = 21;
				maxLevel = 30;
			}

			foreach(var level in levels)
			{
				if(level.LevelId >= start && level.LevelId <= maxLevel)
				{
					var item = new MenuItem();
					item.LevelDesc = level;
					item.Image = ((StringProperty)(level.GetPropertyByName("image"))).Value;

					item.Initialize(content, () =>
					                {
										// The trial check repeats here, so choosing a locked level
										// does nothing even if the dialog were missed.
										if(item.LevelDesc.LevelId > 5 && SysIndependent.Instance.IsTrialMode())
										{
											return;
										}

						                // maxLevel, the stage's last level id, is passed on to the
						                // level state.
						                var state = new LingoluLevelState(maxLevel);
						                state.LevelId = item.LevelDesc.LevelId;
						                state.Name = ((StringProperty)(item.LevelDesc.GetPropertyByName("name"))).Value;
						                state.ATargetTime = ((IntProperty)(item.LevelDesc.GetPropertyByName("aTargetTime"))).Value;
						                state.BTargetTime = ((IntProperty)(item.LevelDesc.GetPropertyByName("bTargetTime"))).Value;
						                state.CTargetTime = ((IntProperty)(item.LevelDesc.GetPropertyByName("cTargetTime"))).Value;
						                state.Initialize(content, levels, stateStack);
						                // The top state is ended before the new level is pushed,
						                // so its dialogs are hidden. The ended state stays on the
						                // stack below the level.
						                stateStack.Peek().OnEnd();
						                stateStack.Push(state);
					                });

					item.ImageTexture = content.Load<Texture2D>(item.Image);

					m_menuItems.Add(item);
				}
			}
		}
		
		private int m_stage = 0;

		private int m_dialogId = 0;
	}
}
