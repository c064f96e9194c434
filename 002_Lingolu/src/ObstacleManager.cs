/*
 * Holds one level's obstacles and tests them against the player. LoadAllObstacles must run, or
 * ObstacleList be set, before the other methods, since they all walk the list. Reset, OnStart,
 * OnEnd, UpdateValue and Draw forward the call to each obstacle in list order. CollisionTest
 * compares the player's real world position with each living obstacle, applies each kind's hit
 * effect, and sets the two monster sound volumes by nearness.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Zennetor;
using Zennetor.Graphics;

namespace Lingolu
{
    public class ObstacleManager
    {
        /// <summary>
        /// The list of all obstacles
        /// </summary>
        protected List<Dynob> m_obstacleList;
        /// <summary>
        /// The setter replaces the whole list that every later call walks.
        /// </summary>
        public List<Dynob> ObstacleList
        {
            get { return m_obstacleList; }
            set { m_obstacleList = value; }
        }

        /// <summary>
        /// Replaces any earlier list. The order is evil spheres, vortices, waft monsters, devils,
        /// spike spheres, and the per-obstacle loops follow it.
        /// </summary>
        public void	LoadAllObstacles(int level)
        {
            //
            // Load plain obstacles
            //
            m_obstacleList = DynobFactory.Instance.CreateAllInstances("evilSphere", level);

            //
            // Load more complex obstacles ...
            //
            List<Dynob> vortexList = DynobFactory.Instance.CreateAllInstances("vortex", level);
            foreach(Dynob vortex in vortexList)
            {
                m_obstacleList.Add(vortex);
            }

            List<Dynob> waftMonsterList = DynobFactory.Instance.CreateAllInstances("waftMonster", level);
            foreach(Dynob waftMonster in waftMonsterList)
            {
                m_obstacleList.Add(waftMonster);
            }
            // The sound starts only if the level has a waft monster; CollisionTest later sets its
            // volume.
            if (waftMonsterList.Count > 0)
            {
                SoundManager.Instance.StartWaftMonster();
            }

            List<Dynob> devilList = DynobFactory.Instance.CreateAllInstances("devil", level);
            foreach(Dynob devil in devilList)
            {
                m_obstacleList.Add(devil);
            }
            if (devilList.Count > 0)
            {
                SoundManager.Instance.StartDevil();
            }

            List<Dynob> spikeSphereList = DynobFactory.Instance.CreateAllInstances("spikeSphere", level);
            foreach(Dynob spikeSphere in spikeSphereList)
            {
                m_obstacleList.Add(spikeSphere);
            }
        }

        /// <summary>
        /// Reset all obstacles
        /// </summary>
        public void	Reset()
        {
            m_obstacleList.ForEach((dynob) => dynob.Reset());
        }

        /// <summary>
        /// Signal event OnStart to all obstacles
        /// </summary>
        public void	OnStart()
        {
            for(int obstacleNr = 0; obstacleNr < m_obstacleList.Count; obstacleNr++)
            {
                m_obstacleList[obstacleNr].OnStart();
            }
        }
        /// <summary>
        /// Signal event OnEnd to all obstacles
        /// </summary>
        public void OnEnd()
        {
            for(int obstacleNr = 0; obstacleNr < m_obstacleList.Count; obstacleNr++)
            {
                m_obstacleList[obstacleNr].OnEnd();
            }
        }

        /// <summary>
        /// Signal event UpdateValue to all obstacles
        /// </summary>
        /// <param name="t"></param>
        public void	UpdateValue (float t)
        {
			for (int obstacleNr = 0; obstacleNr < m_obstacleList.Count; obstacleNr++)
			{
				m_obstacleList[obstacleNr].UpdateValue (t);
			}
        }

        /// <summary>
        /// Signal event Draw to all obstacles
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="camera"></param>
        public void	Draw (GraphicsDeviceManager graphics, Camera camera)
        {
            for (int obstacleNr = 0; obstacleNr < m_obstacleList.Count; obstacleNr++)
            {
                m_obstacleList[obstacleNr].Draw (graphics, camera);
            }
        }

        private Vector3 m_highlight = new Vector3(0.0f, 0.0f, 1.0f);
        /// <summary>
        /// Check for collisions between the given Dynob and all other Dynobs
        /// </summary>
        /// <param name="player"></param>
        /// <returns></returns>
        public bool	CollisionTest(Dynob player)
        {
            var collisionDetected = false;

			// Margin added to every hit radius.
			float terrainthickness = 0.003f;

			// Player and obstacle positions go through the same global matrix before distances are
			// compared.
			Matrix toRealWorld = ((MatrixProperty)GlobalProperties.Instance.GetPropertyByName("toRealWorldPosition")).Value;
			Vector3 playerPos = Vector3.Transform (((Vector3Property)player.GetPropertyByName ("position")).Value, toRealWorld);
			BoolProperty stereoMode = (BoolProperty)GlobalProperties.Instance.GetPropertyByName("stereoMode");
			// In stereo mode, the player's X and Y are scaled by its own vrFishtankScale; the
			// obstacles are scaled in each case below.
			if (stereoMode.Value) {	
				VRFishtankScale (player, ref playerPos);
			}

			// Loudest level per monster kind for this call; both stay 0 when none is near, which
			// mutes their sounds at the end.
			float devilSeverity = 0.0f;
			float waftMonsterSeverity = 0.0f;
			
			for (int obstacleNr = 0; obstacleNr < m_obstacleList.Count; obstacleNr++)
            {
                Dynob obstacle = m_obstacleList[obstacleNr];

                // Skip dead obstacles
                if (obstacle.Dead)
                    continue;

				// Names without a case here, such as vortex, get no test.
				switch (obstacle.Name)
				{
					// Evil sphere
					case "evilSphere" :
						{
							Vector3 obPos = Vector3.Transform (((Vector3Property)obstacle.GetPropertyByName ("position")).Value, toRealWorld);
							VRFishtankScale (obstacle, ref obPos);

							// Get distance between walking sphere and obstacle sphere
							var obstacleRadius = 0.5f * ((Vector3Property)obstacle.GetPropertyByName("scale")).Value.X;
							var distance = System.Math.Abs((playerPos - obPos).Length());
							if (distance < obstacleRadius + terrainthickness)
							{
								collisionDetected = true;
								var speed = (FloatProperty)player.GetPropertyByName("speed");
								// A hit pushes the player back, and the shake gets magnitude |-2.5
								// × 0.2| = 0.5 for 250.
								speed.Value =  -2.5f;

								var cameraShake = new CameraShake(250, System.Math.Abs(speed.Value * 0.2f));
								EffectEventManager.Instance.AddEffectEvent(cameraShake);
							}
						}
						break;

					case "waftMonster" :
						{
							Vector3 obPos = Vector3.Transform (((Vector3Property)obstacle.GetPropertyByName ("position")).Value, toRealWorld);
							VRFishtankScale (obstacle, ref obPos);

							// Set special sound effect for near-by waft monster
							float distance = System.Math.Abs((playerPos - obPos).Length());
							// The Bias input falls from 1 at distance 0 to 0 at distance 0.2 and
							// stays 0 beyond that; distance 0.1 gives 0.5. The largest value times
							// 0.7 over all waft monsters is kept.
							float proximity = Zennetor.Extensions.Bias(System.Math.Max(0.0f, (1.0f - distance * 5.0f)), 0.2f);
							waftMonsterSeverity = System.Math.Max(waftMonsterSeverity, proximity * 0.7f);

							// Attack!
							var wafting = (BoolProperty)player.GetPropertyByName("wafting");
							// A player already wafting is not attacked again and holds the sound
							// at 0.5 or more.
							if (wafting.Value == false)
							{
								var obstacleRadius = 0.5f * ((Vector3Property)obstacle.GetPropertyByName("scale")).Value.X;
								if (distance < obstacleRadius + terrainthickness)
								{
									// Do the attack!
									collisionDetected = true;
									var waftAttack = (WaftAttack)obstacle.GetModuleByName("waftAttack");
									waftAttack.DoAttack(player);
								}
							}
							else
							{
								waftMonsterSeverity = System.Math.Max(waftMonsterSeverity, 0.5f);
							}
						}
						break;

					case "devil":
						{
							Vector3 obPos = Vector3.Transform (((Vector3Property)obstacle.GetPropertyByName ("position")).Value, toRealWorld);
							VRFishtankScale (obstacle, ref obPos);

							// Set special sound effect for near-by devil
							float distance = System.Math.Abs((playerPos - obPos).Length());
							float proximity = Zennetor.Extensions.Bias(System.Math.Max(0.0f, (1.0f - distance * 5.0f)), 0.2f);
							devilSeverity = System.Math.Max(devilSeverity, proximity * 0.7f);

							// Attack!
							var burning = (BoolProperty)player.GetPropertyByName("burning");
							// Same scheme as the waft monster, keyed on the burning flag; a hit
							// also plays the devil attack sound.
							if (burning.Value == false)
							{
								var obstacleRadius = 0.5f * ((Vector3Property)obstacle.GetPropertyByName("scale")).Value.X;
								if (distance < obstacleRadius + terrainthickness)
								{
									// Do the attack!
									collisionDetected = true;
									var fireAttack = (FireAttack)obstacle.GetModuleByName("fireAttack");
									fireAttack.DoAttack(player);

									SoundManager.Instance.DevilAttack();
								}
							}
							else
							{
								devilSeverity = System.Math.Max(devilSeverity, 0.5f);
							}
						}
						break;

					case "spikeSphere":
						{
							Vector3 obPos = Vector3.Transform (((Vector3Property)obstacle.GetPropertyByName ("position")).Value, toRealWorld);
							VRFishtankScale (obstacle, ref obPos);

							// Get distance between walking sphere and spike sphere
							var obstacleRadius = 1f * ((Vector3Property)obstacle.GetPropertyByName("scale")).Value.X;
							var distance = System.Math.Abs((playerPos - obPos).Length());
							if (distance < obstacleRadius + terrainthickness)
							{
								// Explode.
								var explosion = new ExplosionEvent(2500);
								explosion.Initialize(player);
								EffectEventManager.Instance.AddEffectEvent(explosion);

								SoundManager.Instance.Explosion();

								collisionDetected = true;
								player.Dead = true;
							}
						}
						break;
				}
			}

			// Volumes are set on every call, so leaving all monsters behind turns their sounds
			// down to 0.
			SoundManager.Instance.WaftMonsterVolume(waftMonsterSeverity);
			SoundManager.Instance.DevilVolume(devilSeverity);

            // True if any obstacle hit this call; several hits in one call each apply their
            // effects.
            return collisionDetected;
        }

        /// <summary>
        /// Scales only X and Y by the dynob's vrFishtankScale, leaving Z; every dynob passed must
        /// have that float property.
        /// </summary>
        private void VRFishtankScale(Dynob dynob, ref Vector3 position)
        {			
			var vrFishtankScale = (FloatProperty)dynob.GetPropertyByName ("vrFishtankScale");
			position.X = position.X * vrFishtankScale.Value;
			position.Y = position.Y * vrFishtankScale.Value;
		}
    }
}
