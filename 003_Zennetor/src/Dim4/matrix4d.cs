/*
 * Holds a 4D affine transform as four rows (x, y, z, h), each with four linear coefficients and an
 * offset, and applies it to vertex lists or flat arrays. Every rotation, scale, translate and mult
 * call changes the matrix in place and takes effect after what it already holds. Build the matrix
 * by chaining these calls, then use one of the transform overloads to map vertices. Rotation
 * angles are in degrees.
 */
using System;
using System.Collections.Generic;




namespace Zennetor.Dim4
{
    /// <summary>
    /// A new instance starts as the identity with zero offsets, the same state unit() restores.
    /// </summary>
    public class Matrix4d : IDisposable
    {
        public Matrix4d()
        {
            xx = 1; xy = 0; xz = 0; xh = 0; xo = 0;
            yx = 0; yy = 1; yz = 0; yh = 0; yo = 0;
            zx = 0; zy = 0; zz = 1; zh = 0; zo = 0;
            hx = 0; hy = 0; hz = 0; hh = 1; ho = 0;
        }

        // Matrix4d
        public void setXCol(Vector4d x)
        {
            xx = x.x;
            yx = x.y;
            zx = x.z;
            hx = x.h;
        }

        public void setYCol(Vector4d y)
        {
            xy = y.x;
            yy = y.y;
            zy = y.z;
            hy = y.h;
        }

        public void setZCol(Vector4d z)
        {
            xz = z.x;
            yz = z.y;
            zz = z.z;
            hz = z.h;
        }

        public void setHCol(Vector4d h)
        {
            xh = h.x;
            yh = h.y;
            zh = h.z;
            hh = h.h;
        }

        /// <summary>
        /// Row setters copy the four linear coefficients of one output row and leave that row's
        /// offset unchanged.
        /// </summary>
        public void setXRow(Vector4d x)
        {
            xx = x.x;
            xy = x.y;
            xz = x.z;
            xh = x.h;
        }

        public void setYRow(Vector4d y)
        {
            yx = y.x;
            yy = y.y;
            yz = y.z;
            yh = y.h;
        }

        public void setZRow(Vector4d z)
        {
            zx = z.x;
            zy = z.y;
            zz = z.z;
            zh = z.h;
        }

        public void setHRow(Vector4d h)
        {
            hx = h.x;
            hy = h.y;
            hz = h.z;
            hh = h.h;
        }

        public Vector4d getXCol()
        {
            return new Vector4d(xx, yx, zx, hx);
        }

        public Vector4d getYCol()
        {
            return new Vector4d(xy, yy, zy, hy);
        }

        public Vector4d getZCol()
        {
            return new Vector4d(xz, yz, zz, hz);
        }

        public Vector4d getHCol()
        {
            return new Vector4d(xh, yh, zh, hh);
        }

        public Vector4d getXRow()
        {
            return new Vector4d(xx, xy, xz, xh);
        }

        public Vector4d getYRow()
        {
            return new Vector4d(yx, yy, yz, yh);
        }

        public Vector4d getZRow()
        {
            return new Vector4d(zx, zy, zz, zh);
        }

        public Vector4d getHRow()
        {
            return new Vector4d(hx, hy, hz, hh);
        }

        /// <summary>
        /// Multiplies every coefficient and offset, so the scale applies after the current
        /// transform and also scales earlier translations.
        /// </summary>
        public void scale(float f)
        {
            xx *= f; xy *= f; xz *= f; xh *= f; xo *= f;
            yx *= f; yy *= f; yz *= f; yh *= f; yo *= f;
            zx *= f; zy *= f; zz *= f; zh *= f; zo *= f;
            hx *= f; hy *= f; hz *= f; hh *= f; ho *= f;
        }

        /// <summary>
        /// Scales each output row by its own factor, offset included, so it acts as a per-axis
        /// scale applied after the current transform.
        /// </summary>
        public void scale(float xf, float yf, float zf, float hf)
        {
            xx *= xf; xy *= xf; xz *= xf; xh *= xf; xo *= xf;
            yx *= yf; yy *= yf; yz *= yf; yh *= yf; yo *= yf;
            zx *= zf; zy *= zf; zz *= zf; zh *= zf; zo *= zf;
            hx *= hf; hy *= hf; hz *= hf; hh *= hf; ho *= hf;
        }

        /// <summary>
        /// Adds to the offsets only, so the shift applies after the current linear part and is
        /// unaffected by it.
        /// </summary>
        public void translate(float x, float y, float z, float h)
        {
            xo += x;
            yo += y;
            zo += z;
            ho += h;
        }

        /// <summary>
        /// Rotates the x and z output rows within their plane, degrees converted to radians by
        /// π/180. All new values are computed before any are assigned, because each row needs the
        /// other's old values. Example: from identity, xzrot(90) sends (1,0,0,0) to roughly
        /// (0,0,-1,0).
        /// </summary>
        public void xzrot(float theta)
        {
            theta *= 0.017453292f;
            float c = (float)Math.Cos(theta), s = (float)Math.Sin(theta);

            float nxx = (xx * c + zx * s), nxy = (xy * c + zy * s);
            float nxz = (xz * c + zz * s), nxh = (xh * c + zh * s);
            float nxo = (xo * c + zo * s);
            float nzx = (zx * c - xx * s), nzy = (zy * c - xy * s);
            float nzz = (zz * c - xz * s), nzh = (zh * c - xh * s);
            float nzo = (zo * c - xo * s);

            xx = nxx; xy = nxy; xz = nxz; xh = nxh; xo = nxo;
            zx = nzx; zy = nzy; zz = nzz; zh = nzh; zo = nzo;
        }

        /// <summary>
        /// Same row-pair rotation on y and z: the new y row is y·c + z·s and the new z row is z·c −
        /// y·s.
        /// </summary>
        public void yzrot(float theta)
        {
            theta *= 0.017453292f;
            float c = (float)Math.Cos(theta), s = (float)Math.Sin(theta);

            float nyx = (yx * c + zx * s), nyy = (yy * c + zy * s);
            float nyz = (yz * c + zz * s), nyh = (yh * c + zh * s);
            float nyo = (yo * c + zo * s);
            float nzx = (zx * c - yx * s), nzy = (zy * c - yy * s);
            float nzz = (zz * c - yz * s), nzh = (zh * c - yh * s);
            float nzo = (zo * c - yo * s);

            yx = nyx; yy = nyy; yz = nyz; yh = nyh; yo = nyo;
            zx = nzx; zy = nzy; zz = nzz; zh = nzh; zo = nzo;
        }

        /// <summary>
        /// Rotates the x and y rows with the signs reversed relative to xzrot: here y gains +x·s
        /// and x loses y·s.
        /// </summary>
        public void xyrot(float theta)
        {
            theta *= 0.017453292f;
            float c = (float)Math.Cos(theta), s = (float)Math.Sin(theta);

            float nyx = (yx * c + xx * s), nyy = (yy * c + xy * s);
            float nyz = (yz * c + xz * s), nyh = (yh * c + xh * s);
            float nyo = (yo * c + xo * s);
            float nxx = (xx * c - yx * s), nxy = (xy * c - yy * s);
            float nxz = (xz * c - yz * s), nxh = (xh * c - yh * s);
            float nxo = (xo * c - yo * s);

            yx = nyx; yy = nyy; yz = nyz; yh = nyh; yo = nyo;
            xx = nxx; xy = nxy; xz = nxz; xh = nxh; xo = nxo;
        }

        /// <summary>
        /// Rotates the x row and the fourth-axis h row; offsets xo and ho rotate with them, so
        /// earlier translations turn too.
        /// </summary>
        public void xhrot(float theta)
        {
            theta *= 0.017453292f;
            float c = (float)Math.Cos(theta), s = (float)Math.Sin(theta);

            float nhx = (hx * c + xx * s), nhy = (hy * c + xy * s);
            float nhz = (hz * c + xz * s), nhh = (hh * c + xh * s);
            float nho = (ho * c + xo * s);
            float nxx = (xx * c - hx * s), nxy = (xy * c - hy * s);
            float nxz = (xz * c - hz * s), nxh = (xh * c - hh * s);
            float nxo = (xo * c - ho * s);

            hx = nhx; hy = nhy; hz = nhz; hh = nhh; ho = nho;
            xx = nxx; xy = nxy; xz = nxz; xh = nxh; xo = nxo;
        }

        /// <summary>
        /// Row-pair rotation of y and h, built the same way as xhrot.
        /// </summary>
        public void yhrot(float theta)
        {
            theta *= 0.017453292f;
            float c = (float)Math.Cos(theta), s = (float)Math.Sin(theta);

            float nhx = (hx * c + yx * s), nhy = (hy * c + yy * s);
            float nhz = (hz * c + yz * s), nhh = (hh * c + yh * s);
            float nho = (ho * c + yo * s);
            float nyx = (yx * c - hx * s), nyy = (yy * c - hy * s);
            float nyz = (yz * c - hz * s), nyh = (yh * c - hh * s);
            float nyo = (yo * c - ho * s);

            hx = nhx; hy = nhy; hz = nhz; hh = nhh; ho = nho;
            yx = nyx; yy = nyy; yz = nyz; yh = nyh; yo = nyo;
        }

        /// <summary>
        /// Replaces this with rhs composed after this, so a vertex goes through the old matrix
        /// first and then rhs. Each new offset is the old offsets mapped by rhs's linear part plus
        /// rhs's own offset. All twenty results are computed before assignment because every entry
        /// reads the old values.
        /// </summary>
        public void mult(Matrix4d rhs)
        {
            float nxx = xx * rhs.xx + yx * rhs.xy + zx * rhs.xz + hx * rhs.xh;
            float nxy = xy * rhs.xx + yy * rhs.xy + zy * rhs.xz + hy * rhs.xh;
            float nxz = xz * rhs.xx + yz * rhs.xy + zz * rhs.xz + hz * rhs.xh;
            float nxh = xh * rhs.xx + yh * rhs.xy + zh * rhs.xz + hh * rhs.xh;
            float nxo = xo * rhs.xx + yo * rhs.xy + zo * rhs.xz + ho * rhs.xh + rhs.xo;

            float nyx = xx * rhs.yx + yx * rhs.yy + zx * rhs.yz + hx * rhs.yh;
            float nyy = xy * rhs.yx + yy * rhs.yy + zy * rhs.yz + hy * rhs.yh;
            float nyz = xz * rhs.yx + yz * rhs.yy + zz * rhs.yz + hz * rhs.yh;
            float nyh = xh * rhs.yx + yh * rhs.yy + zh * rhs.yz + hh * rhs.yh;
            float nyo = xo * rhs.yx + yo * rhs.yy + zo * rhs.yz + ho * rhs.yh + rhs.yo;

            float nzx = xx * rhs.zx + yx * rhs.zy + zx * rhs.zz + hx * rhs.zh;
            float nzy = xy * rhs.zx + yy * rhs.zy + zy * rhs.zz + hy * rhs.zh;
            float nzz = xz * rhs.zx + yz * rhs.zy + zz * rhs.zz + hz * rhs.zh;
            float nzh = xh * rhs.zx + yh * rhs.zy + zh * rhs.zz + hh * rhs.zh;
            float nzo = xo * rhs.zx + yo * rhs.zy + zo * rhs.zz + ho * rhs.zh + rhs.zo;

            float nhx = xx * rhs.hx + yx * rhs.hy + zx * rhs.hz + hx * rhs.hh;
            float nhy = xy * rhs.hx + yy * rhs.hy + zy * rhs.hz + hy * rhs.hh;
            float nhz = xz * rhs.hx + yz * rhs.hy + zz * rhs.hz + hz * rhs.hh;
            float nhh = xh * rhs.hx + yh * rhs.hy + zh * rhs.hz + hh * rhs.hh;
            float nho = xo * rhs.hx + yo * rhs.hy + zo * rhs.hz + ho * rhs.hh + rhs.ho;

            xx = nxx; xy = nxy; xz = nxz; xh = nxh; xo = nxo;
            yx = nyx; yy = nyy; yz = nyz; yh = nyh; yo = nyo;
            zx = nzx; zy = nzy; zz = nzz; zh = nzh; zo = nzo;
            hx = nhx; hy = nhy; hz = nhz; hh = nhh; ho = nho;
        }

        /// <summary>
        /// Resets to identity, dropping all accumulated rotation, scale and translation.
        /// </summary>
        public void unit()
        {
            xx = 1; xy = 0; xz = 0; xh = 0; xo = 0;
            yx = 0; yy = 1; yz = 0; yh = 0; yo = 0;
            zx = 0; zy = 0; zz = 1; zh = 0; zo = 0;
            hx = 0; hy = 0; hz = 0; hh = 1; ho = 0;
        }

        /// <summary>
        /// Treats v as nvert packed (x, y, z, h) groups and writes results into tv at the same
        /// indices, truncated toward zero by the int cast. It walks from the last vertex down to
        /// index 0, so nvert 0 does nothing, and both arrays need at least 4·nvert elements.
        /// </summary>
        public void transform(float[] v, int[] tv, int nvert)
        {
            // Coefficients are copied into locals once before the loop; each output adds its row's
            // offset as if the vertex had an implied fifth component of 1.
            float a = xx, b = xy, c = xz, d = xh, e = xo;
            float f = yx, g = yy, h = yz, i = yh, j = yo;
            float k = zx, l = zy, m = zz, n = zh, o = zo;
            float p = hx, q = hy, r = hz, s = hh, t = ho;

            int i4, vIndx = nvert * 4;
            while ((i4 = (vIndx -= 4)) >= 0)
            {
                float vx = v[i4];
                float vy = v[i4 + 1];
                float vz = v[i4 + 2];
                float vh = v[i4 + 3];

                tv[i4] = (int)(vx * a + vy * b + vz * c + vh * d + e);
                tv[i4 + 1] = (int)(vx * f + vy * g + vz * h + vh * i + j);
                tv[i4 + 2] = (int)(vx * k + vy * l + vz * m + vh * n + o);
                tv[i4 + 3] = (int)(vx * p + vy * q + vz * r + vh * s + t);
            }
        }

        public void transform(ref List<Vector4d> vertices)
        {
            float a = xx, b = xy, c = xz, d = xh, e = xo;
            float f = yx, g = yy, h = yz, i = yh, j = yo;
            float k = zx, l = zy, m = zz, n = zh, o = zo;
            float p = hx, q = hy, r = hz, s = hh, t = ho;

            for (int vIndx = 0; vIndx < vertices.Count; vIndx++)
            {
                // All four old components are read before Set is called, so each output uses the
                // untransformed values.
                float vx = vertices[vIndx].x, vy = vertices[vIndx].y, vz = vertices[vIndx].z, vh = vertices[vIndx].h;
                vertices[vIndx].Set((vx * a + vy * b + vz * c + vh * d + e),
                        (vx * f + vy * g + vz * h + vh * i + j),
                        (vx * k + vy * l + vz * m + vh * n + o),
                        (vx * p + vy * q + vz * r + vh * s + t));
            }
        }

        /// <summary>
        /// Writes through the indexer, so verticesOut must already hold at least verticesIn.Count
        /// entries or List throws. Each slot receives a newly created vector.
        /// </summary>
        public void transform(ref List<Vector4d> verticesOut, List<Vector4d> verticesIn)
        {
            float a = xx, b = xy, c = xz, d = xh, e = xo;
            float f = yx, g = yy, h = yz, i = yh, j = yo;
            float k = zx, l = zy, m = zz, n = zh, o = zo;
            float p = hx, q = hy, r = hz, s = hh, t = ho;

            for (int vIndx = 0; vIndx < verticesIn.Count; vIndx++)
            {
                float vx = verticesIn[vIndx].x, vy = verticesIn[vIndx].y, vz = verticesIn[vIndx].z, vh = verticesIn[vIndx].h;

                Vector4d trans = new Vector4d((vx * a + vy * b + vz * c + vh * d + e),
                        (vx * f + vy * g + vz * h + vh * i + j),
                        (vx * k + vy * l + vz * m + vh * n + o),
                        (vx * p + vy * q + vz * r + vh * s + t));
                verticesOut[vIndx] = trans;
            }
        }

        /// <summary>
        /// Field names pair an output row with an input component, for example xy is the weight of
        /// input y in output x. Names ending in o are the per-row offsets.
        /// </summary>
        private float xx;
        private float xy;
        private float xz;
        private float xh;
        private float xo;
        private float yx;
        private float yy;
        private float yz;
        private float yh;
        private float yo;
        private float zx;
        private float zy;
        private float zz;
        private float zh;
        private float zo;
        private float hx;
        private float hy;
        private float hz;
        private float hh;
        private float ho;

        /// <summary>
        /// Nothing is held that needs releasing; this follows the usual dispose pattern so a
        /// subclass can override Dispose(bool).
        /// </summary>
        public void Dispose()
        {
 	        Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }
}
