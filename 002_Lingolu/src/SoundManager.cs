/*
 * Holds the game's sound effects behind one shared instance created by the static constructor.
 * Initialize loads every sound from content and must run before any other method. Until then the
 * fields are null, and every method except HitTorus would throw. Background, warning, fire and
 * waft-monster sounds are looping instances. Fire and waft monster start at volume 0, so they can
 * be started and later faded in through DevilVolume and WaftMonsterVolume. One-shot effects are
 * played straight from their SoundEffect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;


namespace Lingolu
{
	public class SoundManager
	{
		public static SoundManager Instance
		{
			get{ return instance; }
		}
		
		/// <summary>
		/// The runtime runs this once, before Instance is first read, so Instance is never null.
		/// </summary>
		static SoundManager()
		{
			instance = new SoundManager();
		}
		
		private SoundManager()
		{
		}
		
		public void Initialize(ContentManager content)
		{
			m_hitTorusSound = content.Load<SoundEffect>("sound/bounce");
			m_hitTorusInstance = m_hitTorusSound.CreateInstance();

			m_torusFlyThrough = content.Load<SoundEffect>("sound/woosh");
			m_explosion = content.Load<SoundEffect>("sound/explosion");

			// Volume starts at 0, so the loop can run silently until DevilVolume raises it.
			m_devil = content.Load<SoundEffect>("sound/fire").CreateInstance();
			m_devil.IsLooped = true;
			m_devil.Volume = 0.0f;

			m_devilAttack = content.Load<SoundEffect>("sound/fireattack");

			m_waftMonster = content.Load<SoundEffect>("sound/waftmonster").CreateInstance();
			m_waftMonster.IsLooped = true;
			m_waftMonster.Volume = 0.0f;
			
			m_warning = content.Load<SoundEffect>("sound/firewarner").CreateInstance();
			m_warning.Volume = 1f;
			m_warning.IsLooped = true;

			m_bgMusic = content.Load<SoundEffect>("sound/space").CreateInstance();
			m_bgMusic.IsLooped = true;
			m_bgMusic.Volume = 0.3f;
			
			m_logo = content.Load<SoundEffect>("sound/logo").CreateInstance();
			m_ralvorio = content.Load<SoundEffect>("sound/vrhomelogo").CreateInstance();
		}
		
		public void PlayRalvoRio()
		{
			// Background music is paused rather than stopped here; nothing in this class resumes
			// it except StartBackground.
			if(m_bgMusic.State == SoundState.Playing)
				m_bgMusic.Pause();
			m_ralvorio.Play();
		}
		
		public void StopRalvoRio()
		{
			m_ralvorio.Stop();
		}

		public void PlayLingoluLogo ()
		{
			m_logo.Play();
		}

		public void StopLingoluLogo ()
		{
			m_logo.Stop();
		}
		
		public void StartBackground ()
		{
			m_bgMusic.Play();
		}

		public void StartWarning ()
		{
			m_warning.Play();
		}

		public void StopWarning ()
		{
			m_warning.Stop();
		}

		public void DevilAttack ()
		{
			m_devilAttack.Play();
		}
		
		public void Explosion ()
		{
			m_explosion.Play();
		}
		
		public void HitTorus()
		{
			// A single instance is reused and only restarted when idle, so rapid hits never
			// overlap.
			if(m_hitTorusInstance != null && m_hitTorusInstance.State != SoundState.Playing)
				m_hitTorusInstance.Play();
		}
		
		public void LevelReset()
		{
			// Mutes the two looping sounds without stopping them, so they keep running at volume 0
			// until raised again.
			m_waftMonster.Volume = 0.0f;
			m_devil.Volume = 0.0f;
		}
		
		public void TorusFlyThrough()
		{
			m_torusFlyThrough.Play();
		}

		public void StartWaftMonster()
		{
			m_waftMonster.Play();
		}
		
		/// <summary>
		/// SoundEffectInstance volume runs from 0 (silent) to 1 (full).
		/// </summary>
		public void WaftMonsterVolume(float volume)
		{
			m_waftMonster.Volume = volume;
		}

		public void StartDevil()
		{
			m_devil.Play();
		}
		
		public void DevilVolume(float volume)
		{
			m_devil.Volume = volume;
		}
		
		private SoundEffect m_hitTorusSound;
		private SoundEffectInstance m_hitTorusInstance;
		private SoundEffect m_torusFlyThrough;
		private SoundEffect m_explosion;

		private SoundEffectInstance m_waftMonster;
		
		private SoundEffectInstance m_devil;
		private SoundEffect m_devilAttack;

		private SoundEffectInstance m_warning;
		
		private SoundEffectInstance m_bgMusic;

		private SoundEffectInstance m_logo;
		
		private SoundEffectInstance m_ralvorio;
		
		private static readonly SoundManager instance;
	}
}
