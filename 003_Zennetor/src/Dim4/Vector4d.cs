using System;

namespace Zennetor.Dim4
{
    /// <summary>
    /// This is our own customized vector class. For each Dynamic Object, we need to use the thought
    /// of it as a vector. So really, what we are doing is the thoughts that we want to have in mind
    /// when we think of a vector. This way, we extend everything we know of vectors and apply it to
    /// our physics engine.
    /// 
    /// BIG NOTE: For each vector, we don't doubt our ability to display it/draw it in some way, shape,
    /// or form. This way, we TEST for it, and so we should know it works.
    /// </summary>
    public struct Vector4d
    {

        /// <summary>
        /// x = the x component, y = y component, z = z component
        /// </summary>
        public float x { get; set; }
        public float y { get; set; }
        public float z { get; set; }
        public float h { get; set; }


        /// <summary>
        /// Create a new Vector4d
        /// </summary>
        /// <param name="_x"> The x value for the 3d vector </param>
        /// <param name="_y"> The y value for the 3d vector </param>
        /// <param name="_z"> The z value for the 3d vector </param>
        public Vector4d(float _x, float _y, float _z, float _h)
            : this()
        {
            x = _x;
            y = _y;
            z = _z;
            h = _h;

        }//Vector4d


        /// <summary>
        /// Add 2 vectors together (in typical n-dimensional vector fashion). Please be sure both vectors have the same
        /// dimensional size (x,y,x or d) before you pass it in here.
        /// </summary>
        /// <param name="v1"> The first Vector4d to be added </param>
        /// <param name="v2"> The second Vector4d to be added </param>
        /// <returns> The sum of the two vectors </returns>
        public static Vector4d operator +(Vector4d v1, Vector4d v2)
        {
            return new Vector4d(v1.x + v2.x, v1.y + v2.y, v1.z + v2.z, v1.h + v2.h);
        }//Add


        /// <summary>
        /// Subtract 2 vectors together (in typical n-dimensional vector fashion). Please be sure both vectors have the same
        /// dimensional size (x,y,x or d) before you pass it in here.
        /// </summary>
        /// <param name="v1"> The first Vector4d to be added </param>
        /// <param name="v2"> The second Vector4d to be added </param>
        /// <returns> The difference of the two vectors </returns>
        public static Vector4d operator -(Vector4d v1, Vector4d v2)
        {
            return new Vector4d(v1.x - v2.x, v1.y - v2.y, v1.z - v2.z, v1.h - v2.h);
        }//Difference


        /// <summary>
        /// Multiply 2 vectors together (in typical n-dimensional vector fashion). Please be sure both vectors have the same
        /// dimensional size (x,y,x or d) before you pass it in here.
        /// </summary>
        /// <param name="v1"> The vector to be multiplied by a scalar </param>
        /// <param name="s"> The float value to scale by </param>
        /// <returns> The scaled vector </returns>
        public static Vector4d operator *(Vector4d v, float s)
        {
            return new Vector4d(v.x * s, v.y * s, v.z * s, v.h * s);

        }//multiply scalar

        public static Vector4d operator *(float s, Vector4d v)
        {
            return new Vector4d(v.x * s, v.y * s, v.z * s, v.h * s);

        }//multiply scalar

        /// <summary>
        /// Get the inner product of two vectors - consider changing this to proper name
        /// </summary>
        /// <param name="v1"> The first Vector4d </param>
        /// <param name="v2"> The second Vector4d </param>
        /// <returns> The inner product </returns>
        public static float operator *(Vector4d v1, Vector4d v2)
        {
            return v1.x * v2.x + v1.y * v2.y + v1.z * v2.z + v1.h * v2.h;
        }//Inner


        /// <summary>
        /// Get the outter product of two vectors these calculations are custom made should any errors/inconsistencies
        /// occur
        /// </summary>
        /// <param name="v1"> The first Vector3d </param>
        /// <param name="v2"> The second Vector3d </param>
        /// <returns> The outter product </returns>
        public static Vector4d operator /(Vector4d v1, Vector4d v2)
        {
            // The h component of the result is always 1, whatever the inputs.
            return new Vector4d((v1.x * v2.y) - (v1.y * v2.x), (v1.y * v2.z) - (v1.z * v2.y), (v1.z * v2.x) - (v1.x * v2.z), 1);
        }//Outter
        



        /// <summary>
        /// Comparison between 2 objects - this works for vectors only. It compares the values of each, but it does not
        /// take into account the dimensional value - ie. x == x3 does not tell you if they are the same dimension. 
        /// </summary>
        /// <param name="obj"> The object to compare with </param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            // Casts without a type check, so comparing with a non-Vector4d object throws rather
            // than returning false.
            return (this.x == ((Vector4d)obj).x &&
                    this.y == ((Vector4d)obj).y &&
                    this.z == ((Vector4d)obj).z &&
                    this.h == ((Vector4d)obj).h );

        }//Equals


        public override int GetHashCode()
        {
            // Only x feeds the hash, so vectors that differ only in y, z or h collide; equal
            // vectors still hash alike.
            return (int)x;
        }


        /// <summary>
        /// Overload once again the equality operator
        /// </summary>
        /// <param name="v1"> The first of the objects to compare </param>
        /// <param name="v2"> The second of the objects to compare </param>
        /// <returns></returns>
        public static bool operator ==(Vector4d v1, Vector4d v2)
        {
            return v1.Equals(v2);
        }//Equality


        /// <summary>
        /// Overload once again the non-equality operator
        /// </summary>
        /// <param name="v1"> The first of the objects to compare </param>
        /// <param name="v2"> The second of the objects to compare </param>
        /// <returns></returns>
        public static bool operator !=(Vector4d v1, Vector4d v2)
        {
            return !(v1.Equals(v2));
        }//Non-Equality


        /// <summary>
        /// Create a normalized version of the current vector we are talking about. This is the normalization, which
        /// fits between 0 and 1. 
        /// </summary>
        public void Normalize()
        {
            // A zero vector gives mag 0, and every component becomes NaN.
            float mag = (float)Math.Sqrt((x * x) + (y * y) + (z * z) + (h * h));
            x = x / mag;
            y = y / mag;
            z = z / mag;
            h = h / mag;
           

        }//Normalize

        /// <summary>
        /// Four-dimensional cross product of three vectors; the result is orthogonal to u, v and w.
        /// </summary>
        public static Vector4d Cross(Vector4d u, Vector4d v, Vector4d w)
        {
            // The six 2x2 minors of v and w, one for each pair of axes, reused in the cofactor
            // expansion below.
            float a = ((v.x * w.y) - (v.y * w.x));
            float b = ((v.x * w.z) - (v.z * w.x));
            float c = ((v.x * w.h) - (v.h * w.x));
            float e = ((v.y * w.z) - (v.z * w.y));
            float f = ((v.y * w.h) - (v.h * w.y));
            float i = ((v.z * w.h) - (v.h * w.z));

            Vector4d ans;
            ans = new Vector4d();
            // Signs alternate as in a determinant expansion along the first row.
            ans.x = (u.y * i) - (u.z * f) + (u.h * e);
            ans.y = -(u.x * i) + (u.z * c) - (u.h * b);
            ans.z = (u.x * f) - (u.y * c) + (u.h * a);
            ans.h = -(u.x * e) + (u.y * b) - (u.z * a);

            return ans;
        }//Cross

        /// <summary>
        /// Get the length of the current vector
        /// </summary>
        /// <returns></returns>
        public float Length()
        {
            return (float)Math.Sqrt((x * x) + (y * y) + (z * z) + (h * h));

        }//Length

        /// <summary>
        /// Set a Vector4d to this values
        /// </summary>
        /// <param name="_x"> The new x value for the vector </param>
        /// <param name="_y"> The new y value for the vector </param>
        /// <param name="_z"> The new z value for the vector </param>
        public void Set(float _x, float _y, float _z, float _h)
        {
            x = _x;
            y = _y;
            z = _z;
            h = _h;
        }//Set
           
        
        

    }//Vector4d

}//namespace
