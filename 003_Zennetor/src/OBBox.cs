/*
 * Holds an oriented box: its axis-aligned source box, a rotation and eight corner points.
 */
using Microsoft.Xna.Framework;

namespace Zennetor
{
	public class OBBox
	{
		#region member variables
				
		public AABBox origAABBox;
		public Quaternion orientation;
		public Vector3[] corner;

		#endregion

		#region member functions
		
		public OBBox()
		{
			this.corner = new Vector3[8];
		}
		
		#endregion
	}
}
