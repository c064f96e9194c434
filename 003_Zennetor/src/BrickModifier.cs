/*
 * Moves the owning object straight down a little on every update, by an amount scaled to its speed
 * property and to the time since the previous update, so that motion stays even when frame times
 * vary.
 */
using Microsoft.Xna.Framework;

namespace Zennetor
{
  public class BrickModifier : Modifier
  {
      float m_previousTime;
      Vector3Property m_position;
      FloatProperty m_speed;       

      public override void Initialize()
      {
        base.Initialize();
        m_position = (Vector3Property)(dynob.GetPropertyByName("position"));
        m_speed = (FloatProperty)(dynob.GetPropertyByName("speed"));
      }

      public override void Update(float time)
      {
        // m_previousTime starts at 0, so the first update sees the whole clock value as elapsed
        // and is skipped once that reaches 100.
        float elapsed = time - m_previousTime;
        m_previousTime = time;

        if (elapsed < 100) // filter out level restarts
        {
          Vector3 down = -Vector3.UnitY;
          // The step is 0.001 × speed per 16.6 time units; for example, speed 2 and elapsed 33.2
          // give 0.001 × 2 × 2 = 0.004 units down.
          Vector3 offset = down * 0.001f * m_speed.Value * (elapsed / 16.6f);
          m_position.Value += offset;
        }

      }
  }
}
