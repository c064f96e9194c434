/*
 * Holds a 4D camera's eye point, target, up and over vectors, and per-axis fields of view. It
 * builds a transform matrix from them whose fourth column is the normalized view direction. The
 * other three columns come from three-argument 4D cross products. setTransformMatrix has to be
 * called again after any vector changes; the constructor calls it once for the defaults.
 */
using System;

namespace Zennetor.Dim4
{						
	public class Camera4d : IDisposable
	{
		//************************* CLASS MEMBERS ****************************//

	public Vector4d lookFrom{get;set;}
		
	public Vector4d lookTo{get;set;}

	public Vector4d upVector{get;set;}

	public Vector4d overVector{get;set;}

	public float xFOV{get;set;}

	public float yFOV{get;set;}

	public float zFOV{get;set;}

    public Matrix4d transformMatrix { get; set; }
		
      //************************* CONSTRUCTORS ****************************//
      
    public Camera4d()
    {
        lookFrom = new Vector4d(4.0f, 0, 0, 0);
        lookTo = new Vector4d(0, 0, 0, 0);
        upVector = new Vector4d(0.0f, 1.0f, 0, 0);
        overVector = new Vector4d(0.0f, 0, 1.0f, 0);
        transformMatrix = new Matrix4d();
        xFOV = 0.45f;
        yFOV = 0.45f;
        zFOV = 0.45f;
        setTransformMatrix();
    }

    public void setTransformMatrix()
    {
        Vector4d xCol, yCol, zCol;
        // With the defaults, (4,0,0,0) looking at the origin, the view axis is (-1,0,0,0).
        Vector4d wAxis = lookTo - lookFrom;
        wAxis.Normalize();
        // Each column is crossed from the other three directions. The argument order sets the
        // orientation of the basis.
        xCol = Vector4d.Cross(upVector, overVector, wAxis);
        xCol.Normalize();
        yCol = Vector4d.Cross(overVector, wAxis, xCol);
        yCol.Normalize();
        zCol = Vector4d.Cross(wAxis, xCol, yCol);
        transformMatrix.setXCol(xCol);
        transformMatrix.setYCol(yCol);
        transformMatrix.setZCol(zCol);
        transformMatrix.setHCol(wAxis);
    }
						
			            #region IDisposable Members

			public void Dispose()
			{
			    Dispose(true);
			    GC.SuppressFinalize(this);
			}
			
			protected virtual void Dispose(bool disposing)
			{
			}
			
			#endregion
			
	}
}
