using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zennetor
{
  /// <summary>
  /// Transformation, Collision calculations.
  /// </summary>
  public static class Collision
  {
    /// <summary>
    /// This function creates an vector array with 8 positions that represents an oriented bounding box, that is calculated from an aligned bounding box.
    /// </summary>
    public static void CreateBoxFromAABBox(ref Vector3[] vertices, AABBox alignedBox)
    {
      //get min and max vectors of the bounding box
      Vector3 max = alignedBox.maxVec;
      // AABBox is written back through its fields by CalcAABBFromOBB, so these corners are read
      // before any caller changes the box.
      Vector3 min = alignedBox.minVec;

      //set the positions of all 8 edges of the bounding box
      vertices[0] = new Vector3(max.X, min.Y, min.Z);
      // Corner order: indices 0-3 lie on the min.Z face and 4-7 on the max.Z face; index 2 is min
      // and index 5 is max. The array must hold at least 8 elements.
      vertices[1] = new Vector3(max.X, max.Y, min.Z);
      vertices[2] = min;
      vertices[3] = new Vector3(min.X, max.Y, min.Z);
      vertices[4] = new Vector3(max.X, min.Y, max.Z);
      vertices[5] = max;
      vertices[6] = new Vector3(min.X, min.Y, max.Z);
      vertices[7] = new Vector3(min.X, max.Y, max.Z);
    }

    /// <summary>
    /// Transforms the box in place: all 8 corners are transformed and a new axis-aligned box is
    /// fitted around them, so a rotation makes the box grow and never shrink back.
    /// </summary>
    public static void TransformAABBox(AABBox alignedBox, Matrix transform)
    {
      Vector3[] vertices = new Vector3[8];
      CreateBoxFromAABBox(ref vertices, alignedBox);

      //compute the transformation of an Aligned bounding box
      for (int i = 0; i < 8; i++)
      {
        vertices[i] = Vector3.Transform(vertices[i], transform);
      }

      //calc the AABB of the OBB 
      CalcAABBFromOBB(vertices, alignedBox);
    }

    /// <summary>
    /// This function calculates an aligned bounding box from an oriented bounding box given in vertices
    /// </summary>
    public static void CalcAABBFromOBB(Vector3[] obb, AABBox alignedBox)
    {
      // Both starts are overwritten from obb[0] just below; the old box values do not survive into
      // the result.
      Vector3 min = alignedBox.minVec;
      Vector3 max = alignedBox.maxVec;
      min.X = max.X = obb[0].X;
      min.Y = max.Y = obb[0].Y;
      min.Z = max.Z = obb[0].Z;

      //search for our new min and max points
      for (int i = 1; i < 8; i++)
      {
        if (obb[i].X < min.X) min.X = obb[i].X;
        if (obb[i].X > max.X) max.X = obb[i].X;
        if (obb[i].Y < min.Y) min.Y = obb[i].Y;
        if (obb[i].Y > max.Y) max.Y = obb[i].Y;
        if (obb[i].Z < min.Z) min.Z = obb[i].Z;
        if (obb[i].Z > max.Z) max.Z = obb[i].Z;
      }

      // Results are written back through the alignedBox reference, so only a reference-type AABBox
      // would show the change to the caller.
      alignedBox.minVec = min;
      alignedBox.maxVec = max;
    }

    /// <summary>
    /// Separating-axis test of segment s-t against the box: three box axes first, then the three
    /// cross products of box axes with the segment direction. Returns false as soon as any axis
    /// separates them.
    /// </summary>
    public static bool SatBoxLineIntersection(AABBox box, Vector3 s, Vector3 t)
    {
      //aabox center vector
      Vector3 bExtent = (box.maxVec - box.minVec) * 0.5f;
      Vector3 bCenter = box.minVec + bExtent;
      // Both endpoints are moved into box space, so the box is centred at the origin with
      // half-sizes bExtent.
      s = s - bCenter; //box center
      t = t - bCenter; //box center

      //check extents of a box in the x axis
      if (Math.Abs(s.X + t.X) > Math.Abs(s.X - t.X) + 2 * bExtent.X) return false;

      //check extents of a box in the y axis
      if (Math.Abs(s.Y + t.Y) > Math.Abs(s.Y - t.Y) + 2 * bExtent.Y) return false;

      //check extents of a box in the z axis
      if (Math.Abs(s.Z + t.Z) > Math.Abs(s.Z - t.Z) + 2 * bExtent.Z) return false;

      //line direction
      Vector3 d = t - s;
      Vector3 absVal;

      //f(t) = (t1 - t0)t + t0 ...  for f(t) -> t0 = p0 = (0, 0, 0), t1 = p1 = d, -> f(t) = d*t

      //for all three axis//
      Vector3 cross = Vector3.Cross(new Vector3(1, 0, 0), d);
      // Projection radius of the box onto the cross axis is the dot of |axis| with the extents.
      absVal = Extensions.Abs(cross);
      // Only s is projected because both endpoints project to the same value on an axis
      // perpendicular to d.
      if (Math.Abs(Vector3.Dot(cross, s)) > Vector3.Dot(absVal, bExtent)) return false;

      //f(y) = (t1.e1 - t0.e1)e1 + t0
      cross = Vector3.Cross(new Vector3(0, 1, 0), d);
      absVal = Extensions.Abs(cross);
      if (Math.Abs(Vector3.Dot(cross, s)) > Vector3.Dot(absVal, bExtent)) return false;

      //f(z) = (t1.e1 - t0.e1)e1 + t0
      cross = Vector3.Cross(new Vector3(0, 0, 1), d);
      absVal = Extensions.Abs(cross);
      if (Math.Abs(Vector3.Dot(cross, s)) > Vector3.Dot(absVal, bExtent)) return false;

      return true;
    }

    /// <summary>
    /// Closest-point test: the sphere centre is clamped into the box, and a hit means that point is
    /// within radius. A touching sphere counts as a hit.
    /// </summary>
    public static bool BoxSphereIntersection(AABBox box, Vector3 c, float radius)
    {
      //aabox center vector
      Vector3 bExtent = (box.maxVec - box.minVec) * 0.5f;
      Vector3 bCenter = box.minVec + bExtent;

      // shift everything to origin of the box -> then calculate distance from sphere to box
      c = c - bCenter; //box center

      Vector3 witness = new Vector3(Extensions.Clamp(c.X, -bExtent.X, bExtent.X),
                                    Extensions.Clamp(c.Y, -bExtent.Y, bExtent.Y),
                                    Extensions.Clamp(c.Z, -bExtent.Z, bExtent.Z));

      // If the centre is inside the box, the witness equals c and the squared distance is 0, which
      // is always a hit.
      Vector3 diffVec = witness - c;
      float distanceSq = diffVec.LengthSquared();

      //if the distance between point in the box and the center of the sphere is smaller then the radius of the sphere, than we hit something!
      if (distanceSq <= radius * radius)
        return true;

      return false;
    }

    /// <summary>
    /// Same test, but it also returns contact points in world space and a depth. A non-negative
    /// depth is returned for both hits and misses, so callers must check the return value.
    /// </summary>
    public static bool BoxSphereIntersection(AABBox box, Vector3 c, float radius, out Vector3 boxWitnessPoint, out Vector3 sphereWitnessPoint, out float penetrationDepth)
    {
      bool result; // an intersection found (hit!)
      
      //aabox center vector
      Vector3 bExtent = (box.maxVec - box.minVec) * 0.5f;
      Vector3 bCenter = box.minVec + bExtent;

      // shift everything to origin of the box -> then calculate distance from sphere to box
      c = c - bCenter; //box center

      // get the witness of the box (closest point in the box to the center of the sphere)
      Vector3 witness = new Vector3(Extensions.Clamp(c.X, -bExtent.X, bExtent.X),
                                    Extensions.Clamp(c.Y, -bExtent.Y, bExtent.Y),
                                    Extensions.Clamp(c.Z, -bExtent.Z, bExtent.Z));
      
      Vector3 diffVec = witness - c;
      // This holds the plain distance, not a squared one, and it is compared
      // against radius directly.
      float distance = diffVec.Length(); // distance between sphere center and box


      //if the distance between point in the box and the center of the sphere is smaller then the radius of the sphere, than we hit something!
      if (distance <= radius)
        result = true;
      else
        result = false;


      Vector3 sphereWitness; // witness is still in AABB space

      //sphercenter inside box
      if (distance > 0.0f)
      {
        boxWitnessPoint = witness + bCenter;
        sphereWitness = c + radius * (diffVec / distance); // direction is just diffVec / distance -> as distance is named lenght of diffVec

        // On a miss, the value is the gap between the sphere surface and the box, not a
        // penetration.
        if (result) penetrationDepth = radius - distance;
        else penetrationDepth = distance - radius;
      }
      //sphere (center) in the AABB
      else
      {
        // Centre inside the box: the distance from the centre to each face pair, used to find the
        // nearest face to push out through.
        float[] absDistance = new float[3];
        absDistance[0] = bExtent.X - Math.Abs(c.X);
        absDistance[1] = bExtent.Y - Math.Abs(c.Y);
        absDistance[2] = bExtent.Z - Math.Abs(c.Z);

        // Picks the axis with the smallest face distance; on a tie the lower axis index wins.
        int axisCnt = 0;
        if (absDistance[1] < absDistance[0])
          axisCnt = 1;
        if (absDistance[2] < absDistance[axisCnt])
          axisCnt = 2;


        float[] cArray = new float[3];
        cArray[0] = c.X;
        cArray[1] = c.Y;
        cArray[2] = c.Z;

        Vector3[] unit = new Vector3[3];
        unit[0] = new Vector3(1, 0, 0);
        unit[1] = new Vector3(0, 1, 0);
        unit[2] = new Vector3(0, 0, 1);

        // A sign of zero at an exact centre coordinate would collapse both witnesses onto c; the
        // result depends on what Extensions.Sign returns for 0.
        boxWitnessPoint = c + absDistance[axisCnt] * Extensions.Sign(cArray[axisCnt]) * unit[axisCnt];
        sphereWitness = c - radius * Extensions.Sign(cArray[axisCnt]) * unit[axisCnt];
        // Depth is the distance to the nearest face plus the whole radius, because the centre is
        // already inside.
        penetrationDepth = absDistance[axisCnt] + radius;

        // Only the box witness is moved back here; the sphere witness is shifted for both branches
        // below.
        boxWitnessPoint += bCenter;
      }

      sphereWitnessPoint = sphereWitness + bCenter;

      return result;
    }

    /// <summary>
    /// When start and end point of a ray are given intersections with a sphere can be given too
    /// </summary>
    public static bool RaySphereIntersection(Vector3 s, Vector3 t, Vector3 center, float radius, out Vector3 inVec, out Vector3 outVec)
    {
      // Outputs stay zero when there is no hit.
      inVec = Vector3.Zero;
      outVec = Vector3.Zero;

      // shift everything to origin of the box (center = 0, 0, 0) -> then calculate distance from ray to sphere
      s -= center;
      t -= center;

      //vector from start to end of ray (direction vector)
      Vector3 ray = t - s;

      //solving p*p - r*r = 0 , where p is the ray (line) and r the radius of the sphere
      //p = p0 + t*d, where p0 is start point of the ray and d is diretion
      //=> (p0^2 + 2t*dotProd(p0, d) + t^2*d^2) - r^2 = 0 
      //=> solving for t

      //a*t^2 + b*t + c = 0


      float b = Vector3.Dot(s, ray);
      // With a = |d|^2, the roots are (-b +/- sqrt(b^2 - a(|s|^2 - r^2)))/a, using the half-b form
      // of the quadratic.
      float a = ray.LengthSquared();

      float discriminant = b * b - a * (s.LengthSquared() - radius * radius);

      // The square root is taken before the sign check, so a negative discriminant yields NaN
      // here, but that value is only used inside the branch that requires a discriminant of 0 or
      // more.
      float sqrtDisc = (float)Math.Sqrt(discriminant);

      if (discriminant >= 0) //we found intersection points
      {
        // A zero-length segment (s == t) gives a = 0 and divides by zero here.
        float t0 = (-1 * b - sqrtDisc) / a;
        float t1 = (-1 * b + sqrtDisc) / a;

        // The roots lie on the infinite line; this keeps only an overlap with the segment range
        // [0,1]. A segment fully inside the sphere returns its own endpoints.
        if (t0 <= 1 && t1 >= 0)
        {
          float tmin = Math.Max(t0, 0); //maximum of t0 and 0 
          float tmax = Math.Min(t1, 1); //minimum of t1, 1

          //earlier in-vector = tmin*ray, because we tested p0 not vector p!
          //but there are points with: in-Vec < (0,0,0) and out-Vec > (0,0,0) => => =([, thats why we need to test vector p...
          //--> formular: vector v = lenght * direction = e.g. ray( since there is no direction sign inside ray => we need to add s
          //so we can set our q` = q * s
          inVec = s + (tmin * ray);
          outVec = s + (tmax * ray);

          //move back -> untransform our sphere
          inVec += center;
          outVec += center;

          return true;
        }
      }

      //no intersections
      return false;
    }

    /// <summary>
    /// This method checks whether an three dimensional line is intesecting with a sphere
    /// </summary>
    /// <param name="s">start point of the line</param>
    /// <param name="t">end point of the line</param>
    /// <param name="center">The center of the sphere</param>
    /// <param name="radius">the radius of the sphere</param>
    public static bool RaySphereIntersection(Vector3 s, Vector3 t, Vector3 center, float radius)
    {
      // Finds the segment point nearest the sphere centre (which is the origin after this shift)
      // and compares its distance to the radius.
      s = s - center;
      t = t - center;

      Vector3 d = t - s;

      float sDotD = Vector3.Dot(s, d);
      float dSq = d.LengthSquared();
      // The projection parameter is left unnormalised: the point lies at theta/dSq along d, so
      // comparing theta with 0 and dSq clamps it to the segment.
      float theta = -1.0f * sDotD;


      Vector3 flyPoint;
      if (theta <= 0.0f)
        flyPoint = s; //start point is smalest point, no other point is closer to the sphere on the line
      else if (theta >= dSq)
        flyPoint = t; //end point is smalest point, no other point is closer to the sphere on the line
      else
      {
        // Only reached when dSq > theta > 0, so this never divides by zero.
        float tp = theta / dSq;
        flyPoint = s + tp * d; //is the point nearst to the sepere (center = 0)
      }

      return flyPoint.LengthSquared() <= radius * radius; //check if nearest point to the sphere is inside the sphere
    }

    /// <summary>
    /// Cohen-Sutherland style outcode for a box centred at the origin. Bits 0/1 are x below/above,
    /// 2/3 are y, 4/5 are z, and 0 means the point is inside or on the box.
    /// </summary>
    public static uint CsOutcode(Vector3 halfsize, Vector3 p)
    {
      return
        // x clipping
        ((p.X < -halfsize.X) ? 1U : 0U) |
        ((p.X > halfsize.X) ? 1U << 1 : 0U) |

        // y clipping
        ((p.Y < -halfsize.Y) ? 1U << 2 : 0U) |
        ((p.Y > halfsize.Y) ? 1U << 3 : 0U) |

        // z clipping
        ((p.Z < -halfsize.Z) ? 1U << 4 : 0U) |
        ((p.Z > halfsize.Z) ? 1U << 5 : 0U);
    }

    /// <summary>
    /// Clips the segment start-target against the box using outcodes. inVec and outVec are the
    /// clipped endpoints in world space and stay zero on a miss.
    /// </summary>
    public static bool RayBoxIntersection(Vector3 start, Vector3 target, AABBox box, out Vector3 inVec, out Vector3 outVec)
    {
      inVec = Vector3.Zero;
      outVec = Vector3.Zero;

      Vector3 bExtent = (box.maxVec - box.minVec) * 0.5f;
      Vector3 bCenter = box.minVec + bExtent;

      Vector3 s = start - bCenter;
      Vector3 t = target - bCenter;

      Vector3 testV = t - s;

      float tmin, tmax;
      tmin = 0.0f;
      tmax = 1.0f;

      uint sOutcode = CsOutcode(bExtent, s);
      uint tOutcode = CsOutcode(bExtent, t);
      // A shared outcode bit means both ends lie beyond the same face, so the segment cannot hit
      // the box.
      if ((sOutcode & tOutcode) == 0)
      {
        // bitNr walks bits in the same order CsOutcode assigns them: the min face, then the max
        // face, for each axis.
        uint bitNr = 1;

        // clip to each side in succession 
        for (int i = 0; i < 3; i++)
        {
          // Only the endpoint that lies outside a face moves the entry or exit parameter. A set
          // bit means that endpoint differs on this axis, so testV.At(i) is nonzero.
          if ((sOutcode & bitNr) != 0)
            tmin = Math.Max(tmin, (-s.At(i) - bExtent.At(i)) / testV.At(i));
          else if ((tOutcode & bitNr) != 0)
            tmax = Math.Min(tmax, (-s.At(i) - bExtent.At(i)) / testV.At(i));
          bitNr <<= 1;

          if ((sOutcode & bitNr) != 0)
            tmin = Math.Max(tmin, (-s.At(i) + bExtent.At(i)) / testV.At(i));
          else if ((tOutcode & bitNr) != 0)
            tmax = Math.Min(tmax, (-s.At(i) + bExtent.At(i)) / testV.At(i));
          bitNr <<= 1;
        }

        // The parameters crossing each other means the segment passes by a box corner without
        // entering.
        if (tmin <= tmax)
        {
          inVec = s + tmin * (t - s);
          outVec = s + tmax * (t - s);

          //move back -> untransform AABB from axis
          inVec += bCenter;
          outVec += bCenter;

          return true;
        }
      }

      return false;
    }


    /// <summary>
    /// Checks if a triangle overlaps with a box
    /// </summary>
    /// <param name="p1">Vertex 1 of the Triangle</param>
    /// <param name="p2">Vertex 2 of the Triangle</param>
    /// <param name="p3">Vertex 3 of the Triangle</param>
    /// <param name="box">The box</param>
    public static bool SatTriangleBoxIntersection(Vector3 p1, Vector3 p2, Vector3 p3, AABBox box)
    {
      //aabox center vector
      Vector3 bExtent = (box.maxVec - box.minVec) * 0.5f;
      Vector3 bCenter = box.minVec + bExtent;

      //first transpose into AABB space 
      p1 = p1 - bCenter;
      p2 = p2 - bCenter;
      p3 = p3 - bCenter;


      //2) test the AABs axii aginst the triangle's AABox
      //3) for all three axes we have: nTri = min(vertex1, vertex2, vertex3)
      for (int i = 0; i < 3; i++)
      {
        //also: pTri = max(vertex1, vertex2, vertex3)
        if ((Math.Min(Math.Min(p1.At(i), p2.At(i)), p3.At(i)) > bExtent.At(i)) ||
            (Math.Max(Math.Max(p1.At(i), p2.At(i)), p3.At(i)) < ( -1) * bExtent.At(i)))
        {
          //no intersection
          return false;
        }
      }

      // f2 runs from p2 to p3, so p1 and p3 are both its endpoints; the edge tests below project
      // p1 together with the vertex that is off the edge.
      Vector3 f0 = p2 - p1;
      Vector3 f1 = p3 - p1;
      Vector3 f2 = p3 - p2;


      //3) test if plane overlaps the AABox -> normal =  cross(vertex2 - vertex1, vertex3 - vertex1)
      /////////////////////////////////
      Vector3 normal = Vector3.Cross(f0, f1);

      // Plane test: the box's projected radius on the normal is compared with the plane's distance
      // from the box centre.
      if (Math.Abs(Vector3.Dot(normal, p1)) > Vector3.Dot(normal.Abs(), bExtent))
      {
        return false;
      }


      //4) tes if SAT test makes still sense
      ////////////////////////////////

      // test the 9 Edges
      // AABB is aligned with Planned Axis -> 1,0,0 0,1,0 0,0,1 
      Vector3 aABoxEdge;
      float min, max;
      Vector3[] axis = { new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1) };  // The three axial directions


      for (int i = 0; i < 3; i++) // The three axial directions
      {
        // For an axis perpendicular to an edge, the edge's two endpoints project to the same
        // value, so two vertices give the triangle's whole projected interval.
        aABoxEdge = Vector3.Cross(axis[i], f0);
        min = Vector3.Dot(aABoxEdge, p1);
        max = Vector3.Dot(aABoxEdge, p3);
        // Interval [min,max] is compared with the box interval via the midpoint/half-width form:
        // |min+max| against |min-max| + 2r.
        if (Math.Abs(min + max) > (Math.Abs(min - max) + 2 * Vector3.Dot(aABoxEdge.Abs(), bExtent)))
        {
          return false;
        }


        aABoxEdge = Vector3.Cross(axis[i], f1);
        min = Vector3.Dot(aABoxEdge, p1);
        max = Vector3.Dot(aABoxEdge, p2);
        if (Math.Abs(min + max) > (Math.Abs(min - max) + 2 * Vector3.Dot(aABoxEdge.Abs(), bExtent)))
        {
          return false;
        }


        aABoxEdge = Vector3.Cross(axis[i], f2);
        min = Vector3.Dot(aABoxEdge, p1);
        max = Vector3.Dot(aABoxEdge, p3);
        if (Math.Abs(min + max) > (Math.Abs(min - max) + 2 * Vector3.Dot(aABoxEdge.Abs(), bExtent)))
        {
          return false;
        }


      }

      return true;
    }

    /// <summary>
    /// This method tests intersecton between a line and a triangle
    /// </summary>
    /// <param name="s">line's startpoint</param>
    /// <param name="t">line'd dendpoint</param>
    /// <param name="p0">vertex of the triangle</param>
    /// <param name="p1">vertex of the triangle</param>
    /// <param name="p2">vertex of the triangle</param>
    /// <param name="x">intersection point</param>
    public static bool RayTriangleIntersection(Vector3 s, Vector3 t, Vector3 p0, Vector3 p1, Vector3 p2, out Vector3 x)
    {
      //edges of the triangle
      x = Vector3.Zero;
      // Edges from p0; the barycentric weights c1 and c2 below refer to p10 and p20.
      Vector3 p10 = p1 - p0;
      Vector3 p20 = p2 - p0;

      //normal to the plane spanning by p10 and p20 -> but that normal is not normalized! (for speed increase, we don't need it...
      Vector3 n = Vector3.Cross(p10, p20);

      //the direction (ray) from the line starting point (s) to its endpoint (on the other side of the triangle -> offside forward)
      Vector3 d = t - s;

      //the plane spanning by p10 and p20 can be descriped by:
      //n*x = d, where n is the plane normal, d the plane constant, x a point
      //d = n*p0 -> because p0 is inside the plane
      //R(t) = s + td, where R is the line in vector form, s the startpoint of the line, t the ray (direction)
      //=> plug in into d -> d = n(s + td) = n*x = d = n*p0
      //=> solve for t because we want to find all points that are in the plane and on our line
      //=> n(s + td) = n*p0
      //=> t = n(p0 - s) / nd

      //but we can also compute t for the triangle plane:
      //--> (0 - d)/(normal*d)
      float denom = -Vector3.Dot(d, n); //normal*d

      //correct roundoff errors
      float e = 1.192092896e-07f;
      // Tolerance scales with the largest normal component, so a segment nearly parallel to a
      // large triangle is treated as a miss.
      float roundingError = Math.Max(Math.Max(Math.Abs(n.At(0)), Math.Abs(n.At(1))), Math.Abs(n.At(2))) * e;

      // check, we don't want to devide by zero (ambigs ) 
      // when there is no ray (=> line has no length) we say there is no intersection at all (won't matter)
      if (Math.Abs(denom) > roundingError)
      {
        Vector3 m = s - p0; //line end - triangle origin
        // t0 is the segment parameter where it crosses the plane; t0 in [0,1] means the crossing
        // lies between s and t.
        float t0 = Vector3.Dot(m, n) / denom;

        //now we have to check if the distance from the line end is larger than the distance from the triangle plane
        if (t0 >= 0 && t0 <= 1) //valid intersection...
        {
          //we have 
          //d = n*p
          //where d is the distance of the plane from the origin, n the normal of the plane and p the point of the plane
          //=> n*p - d = 0 

          //=> extended form ==> a(p_x) + b(p_y) + c(p_z) + (d) = 0
          Vector3 mxt = Vector3.Cross(m, d);
          // Barycentric weights for p10 and p20 from the scalar triple product. The point is
          // inside when both are 0 or more and they sum to at most 1, edges included.
          float c1 = Vector3.Dot(p20, mxt) / denom;
          float c2 = -Vector3.Dot(p10, mxt) / denom;

          //wi take 2 edges from the triangle to check if intersection point is inside the triangle as p10 and p20 are both in the plane (for each edge pair!)
          //c1 + c2 <= 1 --> valid
          ////c1 AND c2 > 1 -> line and edge from triangle are colliding (result would also be true) AND c1 AND c2 has to be > 0 (t(speed) has to be positiv!)
          if (c1 + c2 <= 1 && c1 >= 0 && c2 >= 0)
          {
            //calculate the actual point in the world
            x = s + t0 * d;
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Same segment-triangle test as RayTriangleIntersection with the edges and normal precomputed.
    /// roundingError is not used here; only an exactly zero denom is rejected.
    /// </summary>
    public static bool TriangleIntersectionHelper(Vector3 d1, Vector3 d2, Vector3 n, Vector3 p0, Vector3 s, Vector3 t, out Vector3 x, float roundingError)
    {
      x = Vector3.Zero;

      Vector3 d = t - s;
      float denom = -Vector3.Dot(d, n);


      if (Math.Abs(denom) != 0)
      {
        Vector3 m = s - p0; //line end - triangle origin
        float t0 = Vector3.Dot(m, n) / denom;

        //now we have to check if the distance from the line end is larger than the distance from the triangle plane
        if (t0 >= 0 && t0 <= 1) //valid intersection...
        {
          //we have 
          //d = n*p
          //where d is the distance of the plane from the origin, n the normal of the plane and p the point of the plane
          //=> n*p - d = 0 

          //=> extended form ==> a(p_x) + b(p_y) + c(p_z) + (d) = 0
          Vector3 mxt = Vector3.Cross(m, d);
          float c1 = Vector3.Dot(d2, mxt) / denom;
          float c2 = Vector3.Dot(-1 * d1, mxt) / denom;

          //wi take 2 edges from the triangle to check if intersection point is inside the triangle as p10 and p20 are both in the plane (for each edge pair!)
          //c1 + c2 <= 1 --> valid
          ////c1 AND c2 > 1 -> line and edge from triangle are colliding (result would also be true) AND c1 AND c2 has to be > 0 (t(speed) has to be positiv!)
          if (c1 + c2 <= 1 && c1 >= 0 && c2 >= 0)
          {
            x = s + t0 * d;
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Tests each edge of one triangle against the other triangle, in both directions, and stops
    /// after two hits. intersectionPoints must hold at least 2 elements.
    /// </summary>
    public static bool TriangleTriangleIntersection(Vector3 q0, Vector3 q1, Vector3 q2, Vector3 p0, Vector3 p1, Vector3 p2, Vector3[] intersectionPoints)
    {
      Vector3 p10 = p1 - p0;
      Vector3 p20 = p2 - p0;
      Vector3 n = Vector3.Cross(p10, p20);
      float e = 1.192092896e-07f;
      float roundingError = Math.Max(Math.Max(Math.Abs(n.At(0)), Math.Abs(n.At(1))), Math.Abs(n.At(2))) * e;

      bool result = false;
      uint found = 0;

      // The out argument is written even on a miss, so the slot at the current found index is
      // overwritten with zero until a hit advances found.
      result = TriangleIntersectionHelper(p10, p20, n, p0, q0, q1, out intersectionPoints[found], roundingError);
      if (result)
        found++;

      result = TriangleIntersectionHelper(p10, p20, n, p0, q0, q2, out intersectionPoints[found], roundingError);
      if (result)
      {
        found++;
        if (found == 2)
          return true;
      }
      result = TriangleIntersectionHelper(p10, p20, n, p0, q1, q2, out intersectionPoints[found], roundingError);
      if (result)
      {
        found++;
        if (found == 2)
          return true;
      }



      // Second half: the roles are swapped, so each edge of p is tested against triangle q.
      p10 = q1 - q0;
      p20 = q2 - q0;
      n = Vector3.Cross(p10, p20);
      roundingError = Math.Max(Math.Max(Math.Abs(n.At(0)), Math.Abs(n.At(1))), Math.Abs(n.At(2))) * e;

      result = TriangleIntersectionHelper(p10, p20, n, q0, p0, p1, out intersectionPoints[found], roundingError);
      if (result)
      {
        found++;
        if (found == 2)
          return true;
      }

      result = TriangleIntersectionHelper(p10, p20, n, q0, p0, p2, out intersectionPoints[found], roundingError);
      if (result)
      {
        found++;
        if (found == 2)
          return true;
      }
      result = TriangleIntersectionHelper(p10, p20, n, q0, p1, p2, out intersectionPoints[found], roundingError);
      if (result)
      {
        found++;
        if (found == 2)
          return true;
      }


      // A single hit still counts as an intersection, for example when one edge only touches the
      // other triangle.
      if (found > 0)
        return true;

      return false;
    }

    /// <summary>
    /// Brute force over every triangle pair. Per-triangle bounding spheres cull pairs first, and
    /// the method returns on the first pair that touches.
    /// </summary>
    public static bool ModelModelIntersection(PhysicModel m1, PhysicModel m2)
    {
      Vector3[] temp = new Vector3[2];

      for (int i = 0; i < m1.NumOfIndices; i += 3)
        for (int ii = 0; ii < m2.NumOfIndices; ii += 3)
        {
          // The sphere index is i/3 because i steps through the index buffer three indices per
          // triangle.
          if (m1.BoundingSpheresTransformed[i / 3].Intersects(m2.BoundingSpheresTransformed[ii / 3]))
          {
            //convert point because only points are transformed with the SceneModel.Model.Root.Transformation
            //(the scene node has all transformations) 
            //but all incides from one model only points to THAT models point-buffer
            if (TriangleTriangleIntersection(m1.vertexBufferTransformed[m1.IndexBuffer[i]],
            m1.vertexBufferTransformed[m1.IndexBuffer[i + 1]],
            m1.vertexBufferTransformed[m1.IndexBuffer[i + 2]],
            m2.vertexBufferTransformed[m2.IndexBuffer[ii]],
            m2.vertexBufferTransformed[m2.IndexBuffer[ii + 1]],
            m2.vertexBufferTransformed[m2.IndexBuffer[ii + 2]], temp))
              return true;
          }
        }

      return false;
    }
  }
}
