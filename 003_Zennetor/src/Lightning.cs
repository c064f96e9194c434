/*
 * A short-lived lightning effect, built on a "lightning" object, that grows in during the first
 * fifth of its duration and follows a base position plus a fixed offset. When it ends, the object
 * is marked dead, its scale is restored and the effect pushes itself onto the shared stack it was
 * given, so that Initialize can reuse it with a new duration and position.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zennetor.Graphics;

namespace Zennetor
{
  public class Lightning:EffectEvent
  {
    protected Dynob m_lightning;
    public Dynob LightningDynob
    {
      get { return m_lightning; }
      set { m_lightning = value; }
    }

    Vector3Property m_scale;
    Vector3Property m_position;
    Vector3Property m_basePosition;
    Vector3 m_originalScale;
    Vector3 m_relativePosition;
    QuaternionProperty m_rotation;

    /// <summary>
    /// OnEnd pushes this instance here; the caller owns the stack and pops from it.
    /// </summary>
    Stack<Lightning> m_recycleStack;  // keep reference to stack to recycle after effect completes

    public Lightning(double duration, Stack<Lightning> stack ): base (duration)
    {
      m_lightning = DynobFactory.Instance.Create("lightning");
      m_lightning.Initialize();
      m_recycleStack = stack;
    }

    /// <summary>
    /// Called on a reused instance to replace the duration and placement before the next OnStart.
    /// </summary>
    public void Initialize(double duration, Vector3 relativePosition, Vector3Property basePosition)
    {
      m_duration = duration;
      m_relativePosition = relativePosition;
      m_basePosition = basePosition;
    }

    public override void OnStart(float gameTime)
    {
      base.OnStart(gameTime);
      m_lightning.OnStart();
      m_scale = (Vector3Property)m_lightning.GetPropertyByName("scale");
      // The scale read at start is the full size that Update ramps toward and OnEnd restores.
      m_originalScale = m_scale.Value;

      m_position = (Vector3Property)m_lightning.GetPropertyByName("position");

      m_rotation = (QuaternionProperty)m_lightning.GetPropertyByName("rotation");

      m_position.Value = m_basePosition.Value + m_relativePosition;
    }

    public override void OnEnd(float gameTime)
    {
      base.OnEnd(gameTime);
      m_lightning.Dead = true;
      m_scale.Value = m_originalScale;
      m_recycleStack.Push(this);
    }

    public override void Update(float gameTime)
    {
      base.Update(gameTime);

      // Progress is the fraction of the duration used; for example, start 1000, duration 500 and
      // gameTime 1050 give 0.1, so t = 0.5 and half scale.
      double elapsed = (gameTime - m_startTime) / m_duration;
      double t = 0;
      if (elapsed < 0.2)
      {
        t = elapsed / 0.2;
      }
      else
      {
        t = 1.0;
      }
      m_scale.Value = m_originalScale * (float)t;
      // The position is rebuilt from the base every update, so the bolt follows a moving base.
      m_position.Value = m_basePosition.Value + m_relativePosition;

      m_lightning.UpdateValue(gameTime);
    }

    public override void Draw(GraphicsDeviceManager graphics, Camera camera)
    {
      m_lightning.Draw(graphics, camera);
    }
    
  }
}
