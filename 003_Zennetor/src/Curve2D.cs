/*
 * Describes a 2D path as two XNA curves, one for X and one for Y, keyed at the same times. addKey
 * adds a key to both curves and stretches Duration to the largest time seen. After the keys are
 * added, SetTangents computes smooth tangents for each curve. GetPointOnCurve then evaluates both
 * curves at a time and returns the point.
 */
using System;
using Microsoft.Xna.Framework;

namespace Zennetor
{
	public class Curve2D
	{
		public Curve curveX = new Curve();
		public Curve curveY = new Curve();

		private float m_duration;
		public float Duration
		{
			set{ m_duration = value; }
			get{ return m_duration; }
		}

		public Curve2D ()
		{
			// With Constant looping, a time before the first key or after the last key returns the
			// end key's value.
			this.curveX.PreLoop = CurveLoopType.Constant;
			this.curveX.PostLoop = CurveLoopType.Constant;
			this.curveY.PreLoop = CurveLoopType.Constant;
			this.curveY.PostLoop = CurveLoopType.Constant;
			m_duration = 0;
		}

		public void SetPreLoop( CurveLoopType type )
		{
			curveX.PreLoop = type;
			curveY.PreLoop = type;
		}
		public void SetPostLoop( CurveLoopType type )
		{
			curveX.PostLoop = type;
			curveY.PostLoop = type;
		}

		/**
		 * Adds a position to the curve
		 * x and y are percentages not absolutes
		 **/
		public void addKey( float time, float x, float y )
		{
			curveX.Keys.Add( new CurveKey( time, x ) );
			curveY.Keys.Add( new CurveKey( time, y ) );
			// Duration starts at 0, so keys at negative times never change it.
			if( time > m_duration )
			{
				m_duration = time;
			}
		}

		/// <summary>
		/// Should run after all keys are added; each key's tangent depends on its current
		/// neighbours.
		/// </summary>
		public void SetTangents() 
		{
			CurveKey prev, cur, next;
			int prevInd, nextInd;
			for(int i = 0; i < curveX.Keys.Count; i++) 
			{
				prevInd = i - 1;
				// The first and last keys use themselves as the missing neighbour.
				if(prevInd < 0) 
				{
					prevInd = i;
				}
				
				nextInd = i + 1;
				if(nextInd == curveX.Keys.Count)
				{
					nextInd = i;
				}
				
				prev = curveX.Keys[prevInd];
				next = curveX.Keys[nextInd];
				cur = curveX.Keys[i];
				SetCurveKeyTangent(ref prev, ref cur, ref next);
				curveX.Keys[i] = cur;
			}
			
			for(int i = 0; i < curveY.Keys.Count; i++) 
			{
				prevInd = i - 1;
				if(prevInd < 0) 
				{
					prevInd = i;
				}
				
				nextInd = i + 1;
				if(nextInd == curveY.Keys.Count) 
				{
					nextInd = i;
				}
				
				prev = curveY.Keys[prevInd];
				next = curveY.Keys[nextInd];
				cur = curveY.Keys[i];
				SetCurveKeyTangent(ref prev, ref cur, ref next);
				curveY.Keys[i] = cur;
			}
		}
		
		/// <summary>
		/// Splits the change in value between the neighbours in proportion to the time on each
		/// side. Example: prev (0, 0), cur at 1, next (3, 6) gives dt=3, dv=6, TangentIn=6*1/3=2
		/// and TangentOut=6*2/3=4. When there is a single key, prev and next are the same key, so
		/// dv=0 and the zero branch avoids dividing by dt=0.
		/// </summary>
		private void SetCurveKeyTangent(ref CurveKey prev, ref CurveKey cur, ref CurveKey next)
		{
			float dt = next.Position - prev.Position;
			float dv = next.Value - prev.Value;
			if (Math.Abs(dv) < float.Epsilon)
			{
				cur.TangentIn = 0;
				cur.TangentOut = 0;
			}
			else
			{
				cur.TangentIn = dv * (cur.Position - prev.Position) / dt;
				cur.TangentOut = dv * (next.Position - cur.Position) / dt;
			}
		}

		public Vector2 GetPointOnCurve( float time )
		{
			Vector2 result;
			result.X = curveX.Evaluate(time);
			result.Y = curveY.Evaluate(time);
			return result;
		}
	}
}
