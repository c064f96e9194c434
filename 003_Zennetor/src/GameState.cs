using Microsoft.Xna.Framework;
using Zennetor.Graphics;

namespace Zennetor
{
  /// <summary>
  /// Base for game states. Update starts the state lazily: its first call after construction or
  /// after OnEnd runs OnStart with that call's time. The other hooks are empty.
  /// </summary>
  public class GameState
  {
    protected string m_name;
    public string Name 
    {
      get { return m_name;      }
      set { m_name = value; }
    }

    public int LevelId
    {
      get { return m_levelId; }
      set { m_levelId = value; }
    }

    /// <summary>
    /// -1 is the value a state keeps until a level id is assigned.
    /// </summary>
    protected int m_levelId = -1;

    public bool Active
    {
      get { return m_active; }
      set { m_active = value; }
    }

    protected bool m_active = true;

    protected bool m_hasStarted = false;


    public virtual void Initialize(Microsoft.Xna.Framework.Content.ContentManager content)
    { }


    public virtual void OnStart(float gameTime) { }
    /// <summary>
    /// Clearing the flag makes the next Update call run OnStart again.
    /// </summary>
    public virtual void OnEnd() { m_hasStarted = false; }
    public virtual void Reset() { }

    /// <summary>
    /// Subclasses that override Update must call this base method, or OnStart never runs.
    /// </summary>
    public virtual void Update(float t)
    {
      if (!m_hasStarted)
      {
        m_hasStarted = true;
        OnStart(t);
      }
    }

    public virtual void Draw(Microsoft.Xna.Framework.GraphicsDeviceManager graphics, Camera camera)
    { }
  }
}
