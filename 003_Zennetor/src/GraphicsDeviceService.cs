using System;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;

namespace Zennetor
{
    /// <summary>
    /// Helper class responsible for creating and managing the GraphicsDevice.
    /// All GraphicsDeviceControl instances share the same GraphicsDeviceService,
    /// so even though there can be many controls, there will only ever be a single
    /// underlying GraphicsDevice. This implements the IGraphicsDeviceService interface
    /// so it can be shared with ContentManager, and the GraphicsDeviceManager component.
    /// </summary>
    public class GraphicsDeviceService : IGraphicsDeviceService
    {
        /// <summary>
        /// Assigned only by AddRef, on the first reference.
        /// </summary>
        public static GraphicsDeviceService singletonInstance;

        #region Fields

        /// <summary>
        /// Static and shared by all callers; Interlocked keeps the count changes atomic.
        /// </summary>
        private static int referenceCount;
        private GraphicsDevice graphicsDevice;
        private PresentationParameters parameters;


        #endregion

        #region Constructor


        /// <summary>
        /// Constructor is private, because this is a singleton class:
        /// client controls should use the public AddRef method instead.
        /// </summary>
        private GraphicsDeviceService(IntPtr windowHandle, int width, int height)
        {
            parameters = new PresentationParameters();

            // The back buffer must be at least 1x1, since a window can report zero size.
            parameters.BackBufferWidth = Math.Max(width, 1);
            parameters.BackBufferHeight = Math.Max(height, 1);
            parameters.BackBufferFormat = SurfaceFormat.Color;
            parameters.DepthStencilFormat = DepthFormat.Depth24;
            parameters.DeviceWindowHandle = windowHandle;
            
            graphicsDevice = new GraphicsDevice(GraphicsAdapter.DefaultAdapter,
                                                      GraphicsProfile.HiDef,
                                                      parameters);
        }


        /// <summary>
        /// The old device is disposed before the new one is made. The caller's parameters object
        /// gets its format, depth and window handle changed, and ResetDevice uses it from then on.
        /// No events are raised here.
        /// </summary>
        public void RecreateDevice(IntPtr windowHandle, PresentationParameters parameters)
        {
            graphicsDevice.Dispose();
            graphicsDevice = null;
            
            parameters.BackBufferFormat = SurfaceFormat.Color;
            parameters.DepthStencilFormat = DepthFormat.Depth24;
            parameters.DeviceWindowHandle = windowHandle;
            this.parameters = parameters;
            
            graphicsDevice = new GraphicsDevice(GraphicsAdapter.DefaultAdapter,
                                                      GraphicsProfile.HiDef,
                                                      parameters);
        }


        #endregion

        #region Methods


        /// <summary>
        /// Gets a reference to the singleton instance.
        /// </summary>
        public static GraphicsDeviceService AddRef(IntPtr windowHandle, int width, int height)
        {
            // Increment the "how many controls sharing the device" reference count.
            if (Interlocked.Increment(ref referenceCount) == 1)
            {
                // If this is the first control to start using the
                // device, we must create the singleton instance.
                singletonInstance = new GraphicsDeviceService(windowHandle, width, height);
            }

            // After the first call, the arguments are ignored and the existing instance is
            // returned.
            return singletonInstance;
        }


        /// <summary>
        /// Releases a reference to the singleton instance.
        /// </summary>
        public void Release(bool disposing)
        {
            // Decrement the "how many controls sharing the device" reference count.
            if (Interlocked.Decrement(ref referenceCount) == 0)
            {
                // If this is the last control to finish using the
                // device, we should dispose the singleton instance.
                if (disposing)
                {
                    // Listeners are told before disposal so they can release resources while the
                    // device still exists.
                    if (DeviceDisposing != null)
                        DeviceDisposing(this, EventArgs.Empty);

                    graphicsDevice.Dispose();
                }

                // With disposing false, the reference is dropped but the device is not disposed.
                // GraphicsDevice then returns null until a first AddRef creates a new instance.
                graphicsDevice = null;
            }
        }


        /// <summary>
        /// Resets the graphics device with the stored presentation parameters at the new size.
        /// </summary>
        public void ResetDevice(int width, int height)
        {
            // Raises DeviceResetting, resets with the stored parameters at the new size (at least
            // 1x1, as at construction), then raises DeviceReset.
            if (DeviceResetting != null)
                DeviceResetting(this, EventArgs.Empty);

            parameters.BackBufferWidth = Math.Max(width, 1);
            parameters.BackBufferHeight = Math.Max(height, 1);
            graphicsDevice.Reset(parameters);

            if (DeviceReset != null)
                DeviceReset(this, EventArgs.Empty);
        }


        #endregion

        #region Properties


        /// <summary>
        /// Gets the underlying graphics device.
        /// </summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsDevice; }
        }


        #endregion

        #region IGraphicsDeviceService Members


        /// <summary>
        /// This event is fired when the device is first created.
        /// </summary>
        public event EventHandler<EventArgs> DeviceCreated;


        /// <summary>
        /// This event is fired right before the device is disposed.
        /// </summary>
        public event EventHandler<EventArgs> DeviceDisposing;


        /// <summary>
        /// This event is fired after the device is reset.
        /// </summary>
        public event EventHandler<EventArgs> DeviceReset;


        /// <summary>
        /// This event is fired before the device is reset.
        /// </summary>
        public event EventHandler<EventArgs> DeviceResetting;

        #endregion
    }
}
