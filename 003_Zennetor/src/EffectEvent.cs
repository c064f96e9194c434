using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zennetor.Graphics;

namespace Zennetor
{
  /// <summary>
  /// Base class for timed visual effects that carry a name, a start time and a duration. The
  /// methods are empty virtual hooks, apart from OnStart, which records the start time that
  /// subclasses use to measure progress.
  /// </summary>
  public class EffectEvent
  {
    protected double m_startTime = 0;
    protected double m_duration = 0;
    protected string m_name;
    public double StartTime
    {
      get { return m_startTime; }
      set { m_startTime = value; }
    }

    public double Duration
    {
      get { return m_duration; }
      set { m_duration = value; }
    }

    public string Name
    {
      get { return m_name; }
      set { m_name = value; }
    }

    /// <summary>
    /// Only the duration is set here; StartTime stays 0 until OnStart runs.
    /// </summary>
    public EffectEvent(double duration)
    {
      m_duration = duration;
    }

    public virtual void OnStart(float gameTime)
    {
      m_startTime = gameTime;
    }

    public virtual void OnEnd(float gameTime)
    { }

    public virtual void Update(float gameTime)
    { }

    public virtual void Draw(GraphicsDeviceManager graphics, Camera camera)
    { }
  }
}
