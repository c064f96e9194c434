/*
 * Declares the contracts shared across the engine: actions and conditions that take
 * InstanceParameter values, recyclable objects, the VR application host exposing its device,
 * content, camera, window and stereo mode, and a user-data accessor that loads and saves through
 * XNA storage.
 */
using System;
using Zennetor.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

namespace Zennetor
{
    public interface IParametrizable
    {
        void AddParameter(InstanceParameter parameter);
    }

    /// <summary>
    /// Inherits AddParameter, so actions take parameters through the same method as conditions.
    /// </summary>
    public interface IAction : IParametrizable
    {
       void Execute();
       string Name { get; set; }
    }

    public interface ICondition : IParametrizable
    {
        bool CheckCondition();
    }

    public interface IRecyclable
    {
        void Recycle();
    }

    public interface IVRApp 
    {
        #region Properties
        IntPtr WndHandle { get; }
        GameSettings GameSettings { get; set; }
        GraphicsDevice GraphicsDevice { get; }
        ContentManager Content { get; }
        StereoViewMode StereoMode { get; set; }
        Camera Camera { get; set; }
        PresentationParameters PresentationParameters { get; }
        GameWindow Window { get; }
        #endregion
              
        /// <summary>
        /// Has the EventHandler signature, so it can be subscribed directly to a device reset
        /// event.
        /// </summary>
        void GraphicsDeviceReset(Object sender, EventArgs e);
        void DrawScene();
        void OffscreenRender();
        void RenderToDevice();
    }

    public interface IUserDataAccessor
    {
        bool EnabaleStorage
        {
            get;
            set;
        }

        void Load();

        void Save();

        void SetStorageDevice(StorageDevice storageDevice);

        void SetStorageContainer(StorageContainer storageContainer);
    }
}
