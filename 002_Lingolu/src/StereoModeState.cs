/*
 * Provides a menu state for choosing how the game renders stereoscopic 3D. Initialize builds four
 * menu items whose actions switch the Lingolu view mode or push an instructions picture state onto
 * the shared state stack. MenuItemChanged keeps at most one help dialog on screen, tracked by
 * m_dialogId, where 0 means none is shown. Update closes the menu when B is pressed, but only
 * after B has first been seen released since OnStart.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Zennetor;
using Zennetor.Graphics;

namespace Lingolu
{
    public class StereoModeState : BaseMenuState
    {
        /// <summary>
        /// Id of the help dialog currently shown, or 0 when none is shown; OnEnd and
        /// MenuItemChanged hide it and reset it to 0.
        /// </summary>
        int m_dialogId;
        Lingolu m_lingolu;
        /// <summary>
        /// Latest gameTime seen by Update, kept so the instructions item can start its pushed state
        /// with a current time.
        /// </summary>
        float m_currentTime;

        public StereoModeState(Lingolu lingolu)
        {
            m_lingolu = lingolu;
            m_name = "StereoModeState";
        }

        public override void MenuItemChanged()
        {
            // The old dialog is hidden first so that only one dialog id is ever tracked; a name
            // with no matching case leaves no dialog shown.
            if (m_dialogId != 0)
            {
                GuiManager.Instance.HideDialog(m_dialogId);
                m_dialogId = 0;
            }
            // The help text follows the name of the item at index 0 of m_menuItems.
            switch (m_menuItems[0].Name)
            {
                case "No Stereo":
                    m_dialogId = GuiManager.Instance.ShowDialog("Turn Stereoscopic View Off", new Vector3(0, -0.12f, 0), "dialog_frame");
                    break;
                case "Anaglyph":
                    m_dialogId = GuiManager.Instance.ShowDialog("Use Anaglyph (red/cyan) Glasses", new Vector3(0, -0.12f, 0), "dialog_frame");
                    break;
                case "SideBySide":
                    m_dialogId = GuiManager.Instance.ShowDialog("Use Side By Side Stereo - recommended for 3D-TVs", new Vector3(0, -0.12f, 0), "dialog_frame");
                    break;
                case "Stereo Instructions":
                    m_dialogId = GuiManager.Instance.ShowDialog("How to setup the stereo modes", new Vector3(0, -0.12f, 0), "dialog_frame");
                    break;
            }
            base.MenuItemChanged();
        }

        public override void OnStart(float gameTime)
        {
            base.OnStart(gameTime);
            MenuItemChanged();
            // Set after MenuItemChanged so that a B press still held when the state starts cannot
            // close the menu at once.
            m_waitBButtonUp = true;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            if (m_dialogId != 0)
            {
                GuiManager.Instance.HideDialog(m_dialogId);
                m_dialogId = 0;
            }
        }

        public override void Update(float gameTime)
        {
            m_currentTime = gameTime;
            // wait till the button is released before detecting a press
            if (GamePad.GetState(PlayerInfo.Instance.Index).IsButtonUp(Buttons.B))
            {
                m_waitBButtonUp = false;
            }
            // wait till the button is released before detecting a press
            if (!m_waitBButtonUp)
            {
                // get the current state of the gamepad
                GamePadState currentState = GamePad.GetState(PlayerInfo.Instance.Index);

                if (currentState.IsButtonDown(Buttons.B))
                {
                    // Deactivating returns at once, so base.Update does not run on the frame the
                    // menu closes.
                    Active = false;
                    return;
                }
            }

            base.Update(gameTime);
        }

        public void Initialize(ContentManager content, Stack<GameState> stateStack, Camera camera)
        {
            MenuItem mi = new MenuItem();
            mi.Name = "No Stereo";
            mi.Initialize(content, () =>
            {
                // The mode is changed and view settings rebuilt only on a real change; choosing
                // the current mode does nothing.
                if (m_lingolu.StereoMode != StereoViewMode.None)
                {
                    m_lingolu.SetViewMode(StereoViewMode.None);
                    m_lingolu.InitializeViewSettings();
                }
            }
            );
            // Border is set again before each texture because TextToTexture is a shared instance
            // whose settings other code may change.
            TextToTexture.Instance.Border = new Vector2(10, 20);
            mi.ImageTexture = TextToTexture.Instance.CreateDefaultGui("No Stereo", Color.Blue, Color.Black);
            m_menuItems.Add(mi);
            mi = new MenuItem();
            mi.Name = "Anaglyph";
            mi.Initialize(content, () =>
            {
                if (m_lingolu.StereoMode != StereoViewMode.Anaglyph)
                {
                    m_lingolu.SetViewMode(StereoViewMode.Anaglyph);
                    m_lingolu.InitializeViewSettings();
                }
            }
            );
            TextToTexture.Instance.Border = new Vector2(10, 20);
            mi.ImageTexture = TextToTexture.Instance.CreateDefaultGui("Anaglyph", Color.Blue, Color.Black);
            m_menuItems.Add(mi);
            mi = new MenuItem();
            mi.Name = "SideBySide";
            mi.Initialize(content, () =>
            {
                if (m_lingolu.StereoMode != StereoViewMode.SBS)
                {
                    m_lingolu.SetViewMode(StereoViewMode.SBS);
                    m_lingolu.InitializeViewSettings();
                }
            }
            );
            TextToTexture.Instance.Border = new Vector2(10, 20);
            mi.ImageTexture = TextToTexture.Instance.CreateDefaultGui("Side By Side", Color.Blue, Color.Black);
            m_menuItems.Add(mi);
            mi = new MenuItem();
            mi.Name = "Stereo Instructions";
            mi.Initialize(content, () =>
            {
                DisplayPictureState displayPictureState = new DisplayPictureState("stereo_instructions");
                displayPictureState.Initialize(camera);
                // Whatever state is on top of the stack is ended before the picture state is
                // pushed and started. The start time is m_currentTime, the gameTime from the
                // latest Update.
                stateStack.Peek().OnEnd();
                stateStack.Push(displayPictureState);
                displayPictureState.OnStart(m_currentTime);
            }
            );
            TextToTexture.Instance.Border = new Vector2(10, 20);
            mi.ImageTexture = TextToTexture.Instance.CreateDefaultGui("Stereo Instructions", Color.Blue, Color.Black);
            m_menuItems.Add(mi);
        }
    }
}
