// Replacement for XNA 4.0's Microsoft.Xna.Framework.Storage, which MonoGame does not have. The
// device is the user's local data folder; each container is a real folder in it, named after the
// container, and OpenFile opens real files there.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        private readonly string m_root = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SavedGames");

        /// <summary>
        /// Always true in this stub; in XNA it turns false once the selected device is removed.
        /// </summary>
        public bool IsConnected { get { return true; } }

        /// <summary>
        /// Shows no selector and cannot be cancelled here, whereas in XNA a cancelled selector
        /// makes EndShowSelector return null.
        /// </summary>
        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Run(() => new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return Run(() => new StorageContainer(Directory.CreateDirectory(Path.Combine(m_root, displayName)).FullName), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return ((Task<StorageContainer>)result).Result;
        }

        private static Task<T> Run<T>(Func<T> work, AsyncCallback callback, object state)
        {
            Task<T> task = new Task<T>(_ => work(), state);
            if (callback != null)
            {
                task.ContinueWith(t => callback(t));
            }
            task.Start();
            return task;
        }
    }

    public class StorageContainer
    {
        private readonly string m_path;

        internal StorageContainer(string path)
        {
            m_path = path;
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return OpenFile(file, mode, mode == FileMode.Open ? FileAccess.Read : FileAccess.ReadWrite);
        }

        public Stream OpenFile(string file, FileMode mode, FileAccess access)
        {
            return File.Open(Path.Combine(m_path, file), mode, access);
        }
    }
}
