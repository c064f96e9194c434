/*
 * Moves its owner's "position" property along a looping 2D curve, sampling the curve at the time
 * passed to Update. Initialize must run after Register has set the owner and before Update, so
 * that the property handle exists.
 */
using Microsoft.Xna.Framework;


namespace Zennetor
{
  public class PathMovement : Modifier
  {
    private Curve2D m_Path = new Curve2D();
    private Vector2Property m_position;

    public Curve2D Path {
      get { return m_Path; }
      set { m_Path = value; }
    }
    
    public override void Update( float time )
    {
      m_position.Value = m_Path.GetPointOnCurve( time );
    }
    
    public PathMovement() : base()
    {
      m_Path.SetPreLoop(CurveLoopType.Cycle);
      m_Path.SetPostLoop(CurveLoopType.Cycle);
      
      // Keys at 0, 700, 1400, 2100 and 2800 trace a diamond around (250,250). The last key repeats
      // the first, so with cycling the path repeats every 2800 time units.
      float baseTime = 0;
      float time = 700;
      
      m_Path.addKey(baseTime, 250f, 50f);
      baseTime += time;
      m_Path.addKey(baseTime, 450f, 250f);
      baseTime += time;
      m_Path.addKey(baseTime, 250f, 450f);
      baseTime += time;
      m_Path.addKey(baseTime, 50f, 250f);
      baseTime += time;
      m_Path.addKey(baseTime, 250f, 50f);
      m_Path.SetTangents();
    }
    
    public PathMovement( PathMovement original )
      : base( original )
    {
      m_Path = original.Path;
    }
    
    public override Modifier Clone()
    {
      return new PathMovement( this );
    }
    
    public override void Initialize()
    {
      base.Initialize();
      m_position = (Vector2Property) dynob.GetPropertyByName( "position" );
    }
  }

}
