/*
 * Runs the game's main menu as a state on the shared state stack. Initialize builds each MenuItem
 * with a name, a rendered text label and a delegate. Stage, Ranking, Instructions, Legend and
 * 3D-Mode end the state on top of the stack, push a new state and start it; Credits, Exit and Buy
 * Game each act differently. MenuItemChanged shows a description dialog for the item at index 0 of
 * the list, including how many points a locked stage still needs. Update hands control to the base
 * menu only after the saved advancement has loaded, and it drops the Buy Game item once trial mode
 * ends. OnEnd hides the open dialog.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Zennetor;
using Zennetor.Graphics;

namespace Lingolu
{
    /// <summary>
    /// Main game menu state. 
    /// </summary>
    public class MainMenuState: BaseMenuState
    {
        /// <summary>
        /// The game's camera, handed on to the ranking, picture and stereo-mode states.
        /// </summary>
        Camera m_camera;

        /// <summary>
        /// Id of the description dialog now on screen, with 0 meaning none. It lets the previous
        /// dialog be hidden before a new one is shown, and again when the state ends.
        /// </summary>
        int m_dialogId = 0;

        // to load gamer setup asynchronously
        XboxUserSetup m_userSetup;
        /// <summary>
        /// Stays true until the user setup reports Loaded. Until then, Update does not call
        /// base.Update.
        /// </summary>
        bool m_loadAdvancement = true;
        /// <summary>
        /// Starts true, so in a full game the first check after loading sees a change. RemoveAll
        /// then finds no Buy Game item, because Initialize adds it only in trial mode, and the
        /// dialog is redrawn once.
        /// </summary>
        bool m_previousTrialMode = true;

        /// <summary>
        /// Latest game time from Update. The menu delegates take no time argument but pass this
        /// value to each new state's OnStart.
        /// </summary>
        float m_currentTime;

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainMenuState()
        {
            m_name = "MainMenuState";
        }

        public override void MenuItemChanged()
        {
            // Hides the previous item's dialog first. Items with no case below (Credits, Exit, Buy
            // Game) are left with no dialog and m_dialogId at 0.
            if (m_dialogId != 0)
            {
                GuiManager.Instance.HideDialog(m_dialogId);
                m_dialogId = 0;
            }
            // The score is read once and serves both locked stages.
            int playerScore = Advancement.Instance.GetPlayerScore();
            switch (m_menuItems[0].Name)
            {

                case "Stage 1":
                    m_dialogId = GuiManager.Instance.ShowDialog("Stage 1: Dynamic Desaster", new Vector3(0, -0.12f, 0), "dialog_frame");
                    break;
                case "Stage 2":
                    // In trial mode the demo notice is shown whatever the score.
                    if (SysIndependent.Instance.IsTrialMode())
                    {
                        m_dialogId = GuiManager.Instance.ShowDialog("Not Available in Demo!", new Vector3(0, -0.12f, 0), "dialog_frame");
                    }
                    else 
                    {
                        if (playerScore >= 20)
                        {
                            m_dialogId = GuiManager.Instance.ShowDialog("Stage 2: Spikes in Space", new Vector3(0, -0.12f, 0), "dialog_frame"); 
                        }
                        else
                        {
                            // The dialog shows the points still missing, e.g. a score of 13 gives
                            // 20 - 13 = 7.
                            m_dialogId = GuiManager.Instance.ShowDialog("LOCKED   -   " + (20 - playerScore) + " Points to unlock", new Vector3(0, -0.12f, 0), "dialog_frame"); 
                        }
                    }
                    break;
                case "Stage 3":
                    if (SysIndependent.Instance.IsTrialMode())
                    {
                        m_dialogId = GuiManager.Instance.ShowDialog("Not Available in Demo!", new Vector3(0, -0.12f, 0), "dialog_frame");
                    }
                    else
                    {
                        if (playerScore >= 40)
                        {
                            m_dialogId = GuiManager.Instance.ShowDialog("Stage 3: Fearsome Fire", new Vector3(0, -0.12f, 0), "dialog_frame"); 
                        }
                        else
                        {
                            // Same as Stage 2 with a threshold of 40, e.g. a score of 25 shows 15
                            // points to unlock.
                            m_dialogId = GuiManager.Instance.ShowDialog("LOCKED   -   " + (40 - playerScore) + " Points to unlock", new Vector3(0, -0.12f, 0), "dialog_frame"); 
                        }
                    }
                    break;
                case "Ranking":
                    m_dialogId = GuiManager.Instance.ShowDialog("Rankings of each Level and Player Score", new Vector3(0, -0.12f, 0), "dialog_frame");
                    break;
                case "3D-Mode":
                    m_dialogId = GuiManager.Instance.ShowDialog("Choose your Type of Stereoscopic Display", new Vector3(0, -0.12f, 0), "dialog_frame");
                    break;
                case "Instructions":
                    m_dialogId = GuiManager.Instance.ShowDialog("Find out about your Task and Controls", new Vector3(0, -0.12f, 0), "dialog_frame");
                    break;
                case "Legend":
                    m_dialogId = GuiManager.Instance.ShowDialog("Explanation of Obstacles and Monsters", new Vector3(0, -0.12f, 0), "dialog_frame");
                    break;
            }

            // The base handler runs only after the dialog for the new item is shown.
            base.MenuItemChanged();
        }


        /// <summary>
        /// Initializes the state.
        /// </summary>
        /// <param name="content">ContentManager used to load assets.</param>
        /// <param name="stateStack">Stack of game states.</param>
        /// <param name="levels">Available levels.</param>
        /// <param name="lingolu">Game hosting the state.</param>        
        public void Initialize(ContentManager content, Stack<GameState> stateStack, List<LevelDesc> levels, Lingolu lingolu)
        {
            // Created first so that Update can poll it from the first frame until the saved
            // advancement is loaded.
            m_userSetup = new XboxUserSetup(Advancement.Instance, Advancement.Instance.Filename, lingolu);

            m_camera = lingolu.Camera;

            MenuItem menuItem;

            menuItem = new MenuItem();
            menuItem.Name = "Stage 1";
            // Every push-style action keeps the same order: OnEnd on the state on top of the stack
            // (this menu while it is on top, whose OnEnd hides its dialog), then Push, then
            // OnStart with m_currentTime.
            menuItem.Initialize(
                content,
                delegate
                {
                    ((IntProperty)GlobalProperties.Instance.GetPropertyByName("currentLevel")).Value = 1;
                    SelectLevelState selectLevelState = new SelectLevelState(0);
                    selectLevelState.Initialize(content, stateStack, levels);
                    stateStack.Peek().OnEnd();
                    stateStack.Push(selectLevelState);
                    selectLevelState.OnStart(m_currentTime);
                });
            // Border is a setting on the shared TextToTexture instance, so it is set again before
            // every label is rendered.
            TextToTexture.Instance.Border = new Vector2(10.0f, 20.0f);
            menuItem.ImageTexture = TextToTexture.Instance.CreateDefaultGui("First Stage", Color.Blue, Color.Black);
            m_menuItems.Add(menuItem);


            menuItem = new MenuItem();
            menuItem.Name = "Stage 2";
            menuItem.Initialize(
                content,
                delegate
                {
                    // The score is checked again on selection, so a locked stage does nothing when
                    // chosen. The dialog from MenuItemChanged tells the player how far away it is.
                    if (Advancement.Instance.GetPlayerScore() >= 20)
                    {
                        ((IntProperty)GlobalProperties.Instance.GetPropertyByName("currentLevel")).Value = 11;
                        SelectLevelState selectLevelState = new SelectLevelState(1);
                        selectLevelState.Initialize(content, stateStack, levels);
                        stateStack.Peek().OnEnd();
                        stateStack.Push(selectLevelState);
                        selectLevelState.OnStart(m_currentTime);
                    }
                });
            TextToTexture.Instance.Border = new Vector2(10.0f, 20.0f);
            menuItem.ImageTexture = TextToTexture.Instance.CreateDefaultGui("Second Stage", Color.Blue, Color.Black);
            m_menuItems.Add(menuItem);

            menuItem = new MenuItem();
            menuItem.Name = "Stage 3";
            menuItem.Initialize(
                content,
                delegate
                {
                    if (Advancement.Instance.GetPlayerScore() >= 40)
                    {
                        ((IntProperty)GlobalProperties.Instance.GetPropertyByName("currentLevel")).Value = 21;
                        SelectLevelState selectLevelState = new SelectLevelState(2);
                        selectLevelState.Initialize(content, stateStack, levels);
                        stateStack.Peek().OnEnd();
                        stateStack.Push(selectLevelState);
                        selectLevelState.OnStart(m_currentTime);
                    }
                });
            TextToTexture.Instance.Border = new Vector2(10.0f, 20.0f);
            menuItem.ImageTexture = TextToTexture.Instance.CreateDefaultGui("Third Stage", Color.Blue, Color.Black);
            m_menuItems.Add(menuItem);

            menuItem = new MenuItem();
            menuItem.Name = "Ranking";
            menuItem.Initialize(
                content,
                delegate
                {
                    RankingState rankingState = new RankingState();
                    rankingState.Initialize(m_camera);
                    stateStack.Peek().OnEnd();
                    stateStack.Push(rankingState);
                    rankingState.OnStart(m_currentTime);
                });
            TextToTexture.Instance.Border = new Vector2(10.0f, 20.0f);
            menuItem.ImageTexture = TextToTexture.Instance.CreateDefaultGui("Ranking", Color.Blue, Color.Black);
            m_menuItems.Add(menuItem);

            menuItem = new MenuItem();
            menuItem.Name = "Instructions";
            menuItem.Initialize(
                content,
                delegate
                {
                    DisplayPictureState displayPictureState = new DisplayPictureState("instructions");
                    displayPictureState.Initialize(m_camera);
                    stateStack.Peek().OnEnd();
                    stateStack.Push(displayPictureState);
                    displayPictureState.OnStart(m_currentTime);
                });
            TextToTexture.Instance.Border = new Vector2(10.0f, 20.0f);
            menuItem.ImageTexture = TextToTexture.Instance.CreateDefaultGui("Instructions", Color.Blue, Color.Black);
            m_menuItems.Add(menuItem);

            menuItem = new MenuItem();
            menuItem.Name = "Legend";
            menuItem.Initialize(
                content,
                delegate
                {
                    DisplayPictureState displayPictureState = new DisplayPictureState("legend");
                    displayPictureState.Initialize(m_camera);
                    stateStack.Peek().OnEnd();
                    stateStack.Push(displayPictureState);
                    displayPictureState.OnStart(m_currentTime);
                });
            TextToTexture.Instance.Border = new Vector2(10.0f, 20.0f);
            menuItem.ImageTexture = TextToTexture.Instance.CreateDefaultGui("Legend", Color.Blue, Color.Black);
            m_menuItems.Add(menuItem);

            menuItem = new MenuItem();
            menuItem.Name = "3D-Mode";
            menuItem.Initialize(
                content,
                delegate
                {
                    StereoModeState stereoModeState = new StereoModeState(lingolu);
                    stereoModeState.Initialize(content, stateStack, m_camera);
                    stateStack.Peek().OnEnd();
                    stateStack.Push(stereoModeState);
                    stereoModeState.OnStart(m_currentTime);
                });
            TextToTexture.Instance.Border = new Vector2(10.0f, 20.0f);
            menuItem.ImageTexture = TextToTexture.Instance.CreateDefaultGui("3D-Mode", Color.Blue, Color.Black);
            m_menuItems.Add(menuItem);

            menuItem = new MenuItem();
            menuItem.Name = "Credits";
            menuItem.Initialize(
                content,
                delegate
                {
                    // The splash state is pushed beneath the credits without OnStart; only the
                    // credits state on top is started.
                    SplashScreenState splashScreenState = new SplashScreenState();

                    stateStack.Peek().OnEnd();
                    stateStack.Push(splashScreenState);

                    RalvoRioState creditsState = new RalvoRioState();
                    stateStack.Push(creditsState);
                    creditsState.OnStart(m_currentTime);
                });
            TextToTexture.Instance.Border = new Vector2(10.0f, 20.0f);
            menuItem.ImageTexture = TextToTexture.Instance.CreateDefaultGui("Credits", Color.Blue, Color.Black);
            m_menuItems.Add(menuItem);

            menuItem = new MenuItem();
            menuItem.Name = "Exit";
            menuItem.Initialize(
                content,
                delegate
                {
                    // Exit clears Active on the state on top of the stack instead of pushing a new
                    // state.
                    stateStack.Peek().Active = false;
                });
            TextToTexture.Instance.Border = new Vector2(10.0f, 20.0f);
            menuItem.ImageTexture = TextToTexture.Instance.CreateDefaultGui("Exit", Color.Blue, Color.Black);
            m_menuItems.Add(menuItem);

            // Buy Game exists only when the menu is built in trial mode, and Update removes it
            // once trial mode ends.
            if (SysIndependent.Instance.IsTrialMode())
            {
                menuItem = new MenuItem();
                menuItem.Name = "Buy Game";
                menuItem.Initialize(
                    content,
                    delegate
                    {
                        PlayerInfo.Instance.BuyGame();
                        m_waitAButtonUp = true;
                    });
                TextToTexture.Instance.Border = new Vector2(10.0f, 20.0f);
                menuItem.ImageTexture = TextToTexture.Instance.CreateDefaultGui("Buy Game", Color.Blue, Color.Black);
                m_menuItems.Add(menuItem);
            }
        }

        /// <summary>
        /// Updates the state.
        /// </summary>
        /// <param name="gameTime">Total game time in seconds.</param>
        public override void Update(float gameTime)
        {
            // Stored before anything else, so delegates run from base.Update later in this call
            // see this frame's time.
            m_currentTime = gameTime;

            // If m_hasStarted is still false, the flag is set and OnStart runs from here. That
            // shows the first dialog and starts the background sound.
            if (!m_hasStarted)
            {
                m_hasStarted = true;
                OnStart(gameTime);
            }

            if (m_loadAdvancement)
            {
                // Polled every frame; until it reports Loaded, menu input and the trial-mode check
                // both wait.
                XboxUserSetup.SetupState state = m_userSetup.UpdateState();
                if (state == XboxUserSetup.SetupState.Loaded)
                {
                    m_loadAdvancement = false;
                }
            }
            else
            {
                // Fires on the frame trial mode is first seen to be over. Buy Game is removed and
                // the dialog is refreshed for the changed list.
                if (m_previousTrialMode && !SysIndependent.Instance.IsTrialMode())
                {
                    m_menuItems.RemoveAll(m => m.Name == "Buy Game");
                    MenuItemChanged();
                }
                m_previousTrialMode = SysIndependent.Instance.IsTrialMode();

                base.Update(gameTime);
            }            
        }

        public override void OnStart(float gameTime)
        {
            base.OnStart(gameTime);
            // Shows the current item's dialog as soon as the state starts.
            MenuItemChanged();
            SoundManager.Instance.StartBackground();
        }

        public override void OnEnd()
        {
            base.OnEnd();

            // Hides the dialog so it does not stay on screen under the state pushed next.
            if (m_dialogId != 0)
            {
                GuiManager.Instance.HideDialog(m_dialogId);
                m_dialogId = 0;
            }
        }
    }
}
