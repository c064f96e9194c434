// Stands in for TDx.TDxInput, the driver interop of a 3D mouse (a six-axis input device). No
// device is connected here: the one Sensor of the process reports motion only when Input is
// called, and then raises SensorInput as the driver does for each reading.
using System;

namespace TDx.TDxInput
{
	public delegate void _ISensorEvents_SensorInputEventHandler();

	public class Vector3D
	{
		public double X;
		public double Y;
		public double Z;

		public Vector3D(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>
		/// Setting the length scales the vector; a zero vector stays zero.
		/// </summary>
		public double Length
		{
			get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
			set
			{
				double length = Length;
				if (length > 0)
				{
					X *= value / length;
					Y *= value / length;
					Z *= value / length;
				}
			}
		}
	}

	public class AngleAxis
	{
		public double X;
		public double Y;
		public double Z;
		public double Angle;

		public AngleAxis(double x, double y, double z, double angle)
		{
			X = x;
			Y = y;
			Z = z;
			Angle = angle;
		}
	}

	public class Sensor
	{
		private Vector3D m_translation = new Vector3D(0, 0, 0);
		private AngleAxis m_rotation = new AngleAxis(0, 0, 1, 0);

		public Vector3D Translation { get { return m_translation; } }
		public AngleAxis Rotation { get { return m_rotation; } }

		/// <summary>
		/// Milliseconds between two readings of the device.
		/// </summary>
		public double Period { get { return 16; } }

		public event _ISensorEvents_SensorInputEventHandler SensorInput;

		/// <summary>
		/// Feeds one reading, as the device would, and raises SensorInput.
		/// </summary>
		public void Input(Vector3D translation, AngleAxis rotation)
		{
			m_translation = translation;
			m_rotation = rotation;
			if (SensorInput != null)
			{
				SensorInput();
			}
		}
	}

	public class Device
	{
		// One device per process, as every Device object of the driver reads the same mouse.
		private static readonly Sensor s_sensor = new Sensor();

		public Sensor Sensor { get { return s_sensor; } }

		public void Connect()
		{
		}
	}
}
