/*
 * Keeps one process-wide collection of timed effect events and drives them from the game loop.
 * AddEffectEvent only queues an event; the next Update starts every queued event with the current
 * time and moves it to the active list, then ends and removes each active event whose elapsed time
 * exceeds its Duration, and finally updates those that remain. Draw renders the active list. One
 * lock object guards both collections across all three calls, so events may be added from another
 * thread while Update or Draw runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Zennetor.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Zennetor
{
    public class EffectEventManager
    {
        /// <summary>
        /// Active events in the order they were started; 500 is only the initial capacity, and the
        /// list grows past it.
        /// </summary>
        private List<EffectEvent> m_effectEvents = new List<EffectEvent>(500);
        /// <summary>
        /// Events waiting to be started; they are started at the next Update, not when they are
        /// added.
        /// </summary>
        private Queue<EffectEvent> m_unstartedEffectEvents = new Queue<EffectEvent>(100);

        private object m_lock = new object();

        /// <summary>
        /// Created once by the static constructor; the private constructor keeps other code from
        /// making a second manager.
        /// </summary>
        private static readonly EffectEventManager instance;

        static EffectEventManager()
        {
            instance = new EffectEventManager();
        }

        public static EffectEventManager Instance
        {

            get
            {
                return instance;
            }
        }

        private EffectEventManager()
        {

        }

        public void AddEffectEvent(EffectEvent effectEvent)
        {
            lock (m_lock)
            {
                m_unstartedEffectEvents.Enqueue(effectEvent);
            }
        }

        public void Update(float gameTime)
        {
            lock (m_lock)
            {
                double time = gameTime;

                // Queued events are started first, so an event added before this Update is also
                // checked for expiry and updated in the same call.
                EffectEvent effectEvent = null;
                // start new events
                while (m_unstartedEffectEvents.Count > 0)
                {
                    effectEvent = m_unstartedEffectEvents.Dequeue();
                    effectEvent.OnStart(gameTime);
                    m_effectEvents.Add(effectEvent);
                }

                // end old events
                int i = 0;
                while (i < m_effectEvents.Count)
                {
                    effectEvent = m_effectEvents[i];
                    // The comparison is strict: with StartTime 10 and Duration 5, the event is
                    // kept at time 15 and ended at any later time, such as 15.1.
                    if (time - effectEvent.StartTime > effectEvent.Duration)
                    {
                        effectEvent.OnEnd(gameTime);
                        // The index is not advanced after a removal because the next event shifts
                        // down into slot i.
                        m_effectEvents.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }

                for (int k = 0; k < m_effectEvents.Count; k++)
                {
                    m_effectEvents[k].Update(gameTime);
                }
            }
        }

        public void Draw(GraphicsDeviceManager graphics, Camera camera)
        {
            lock (m_lock)
            {
                for (int i = 0; i < m_effectEvents.Count; i++)
                {
                    // Entries are skipped if null; Update adds only what was queued, so this
                    // guards against null events being queued.
                    if (m_effectEvents[i] != null)
                    {
                        m_effectEvents[i].Draw(graphics, camera);
                    }
                }
            }
        }
    }
}
