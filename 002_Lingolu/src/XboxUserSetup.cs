using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Zennetor;

namespace Lingolu
{
    /// <summary>
    /// Signs the gamer in, lets them choose a storage device, opens the game's container on it and
    /// loads the user data through the accessor. Nothing here blocks: the caller polls UpdateState
    /// once per frame until it returns Loaded. Any step that fails turns storage off, and the game
    /// goes on with the data it holds in memory.
    /// </summary>
    public class XboxUserSetup
    {
        public enum SetupState
        {
            SignIn,
            SelectDevice,
            OpenContainer,
            Loaded
        }

        private IUserDataAccessor m_userDataAccessor;

        private SetupState m_state = SetupState.SignIn;
        private StorageDevice m_storageDevice;
        private IAsyncResult m_asyncResult;

        /// <summary>
        /// The accessor opens filename itself in Load, and the game has already added the
        /// GamerServicesComponent, so only the accessor is kept.
        /// </summary>
        public XboxUserSetup(IUserDataAccessor userDataAccessor, string filename, Game game)
        {
            m_userDataAccessor = userDataAccessor;
        }

        public SetupState UpdateState()
        {
            try
            {
                switch (m_state)
                {
                    case SetupState.SignIn:
                        // SignIn opens the sign-in pane when nobody is signed in and returns
                        // false; the game then runs without storage instead of asking again.
                        if (PlayerInfo.Instance.SignIn())
                        {
                            m_asyncResult = StorageDevice.BeginShowSelector(PlayerInfo.Instance.Index, null, null);
                            m_state = SetupState.SelectDevice;
                        }
                        else
                        {
                            StopStorage();
                        }
                        break;

                    case SetupState.SelectDevice:
                        if (m_asyncResult.IsCompleted)
                        {
                            // A cancelled selector gives null.
                            m_storageDevice = StorageDevice.EndShowSelector(m_asyncResult);
                            if (m_storageDevice != null && m_storageDevice.IsConnected)
                            {
                                m_userDataAccessor.SetStorageDevice(m_storageDevice);
                                // The same container that Advancement.LoadRankingData opens.
                                m_asyncResult = m_storageDevice.BeginOpenContainer("Lingolu", null, null);
                                m_state = SetupState.OpenContainer;
                            }
                            else
                            {
                                StopStorage();
                            }
                        }
                        break;

                    case SetupState.OpenContainer:
                        if (m_asyncResult.IsCompleted)
                        {
                            m_userDataAccessor.SetStorageContainer(m_storageDevice.EndOpenContainer(m_asyncResult));
                            // A missing file on a first run leaves the data in memory unchanged.
                            m_userDataAccessor.Load();
                            m_state = SetupState.Loaded;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Report(ex.Message);
                StopStorage();
            }

            return m_state;
        }

        private void StopStorage()
        {
            m_userDataAccessor.EnabaleStorage = false;
            m_state = SetupState.Loaded;
        }
    }
}
