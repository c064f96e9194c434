/*
 * Reads a 3D input device through TDxInput and passes each sensor reading to subscribers as a
 * translation vector and a rotation quaternion built from the sensor's axis and angle. The
 * constructor subscribes to the sensor event before connecting the device. Each reading is scaled
 * by the time since the previous reading relative to the sensor period. The first reading after a
 * reading with no motion uses a fixed small scalar instead, because the elapsed time would then
 * span the idle gap.
 */
using System;
using TDx.TDxInput;
using Microsoft.Xna.Framework;

namespace ZennetorWin.Editor
{
	public class TransformEventArgs : EventArgs
	{
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;//not used

		public TransformEventArgs(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			this.position = position;
			this.rotation = rotation;
			this.scale = scale;
		}
	}
	public class SpaceNavigator
	{
		public delegate void TransformEventHandler(object sender, TransformEventArgs te);

		private TransformEventHandler transformHandler;
		public event TransformEventHandler TransformEvent
		{
			// Add and remove lock on the instance, so subscriptions made from different threads
			// are not lost.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { transformHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { transformHandler -= value; }
		}

		TDx.TDxInput.Sensor sensor;
		TDx.TDxInput.Device device;

		DateTime lastUpdate;
		bool isRunning = false;

		delegate void SetSensorInputCallback();

		public SpaceNavigator()
		{
			device = new TDx.TDxInput.Device();
			sensor = device.Sensor;
			sensor.SensorInput += new TDx.TDxInput._ISensorEvents_SensorInputEventHandler(sensor_SensorInput);
			lastUpdate = DateTime.Now;
			device.Connect();
		}

		private void sensor_SensorInput()
		{
			Vector3 scale = new Vector3(1, 1, 1);

			double scalar;

			DateTime now = DateTime.Now;
			TimeSpan elapsed = now - lastUpdate;
			lastUpdate = now;

			// Example: 32 ms elapsed with a period of 16 gives 2, and times 0.001 this gives 0.002
			// as the factor on the raw translation length and the angle.
			scalar = elapsed.TotalMilliseconds / sensor.Period;
			scalar *= 0.001f;

			if (isRunning == false)
			{
				scalar = 0.001f;
			}

			TDx.TDxInput.Vector3D translation = sensor.Translation;
			translation.Length = translation.Length * scalar;
			TDx.TDxInput.AngleAxis angleAxis = sensor.Rotation;
			angleAxis.Angle = angleAxis.Angle * scalar;

			// Records whether this reading had motion, which decides whether the next reading uses
			// the elapsed time.
			if (translation.Length > 0 || angleAxis.Angle > 0)
			{
				isRunning = true;
			}
			else
			{
				isRunning = false;
			}

			// set position
			Vector3 position = new Vector3(
				 (float)translation.X
				, (float)translation.Y
				, (float)translation.Z
			);

			// set rotation quaternion
			Quaternion rotation =
				Quaternion.CreateFromAxisAngle(
				new Vector3((float)angleAxis.X, (float)angleAxis.Y, (float)angleAxis.Z)
				, (float)angleAxis.Angle);

			// send message to observers in inherited data:

			TransformEventArgs te = new TransformEventArgs(position, rotation, scale);
			// Subscribers such as TrackEditorControl.SpaceNavigatorTransform use Invoke for their
			// UI updates.
			transformHandler(this, te);
			// End Message

		}
	}
}
