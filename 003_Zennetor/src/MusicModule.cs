/*
 * Draws a spectrum display by placing the module's sprite texture across the screen at heights
 * taken from the media player's frequency data. Update refreshes that data only while music plays,
 * so otherwise Draw shows the last values captured.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Zennetor.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Zennetor
{
	public class MusicModule : SpriteModule
	{				
		#region member variables		
		VisualizationData visData = new VisualizationData();
		#endregion
		#region member functions
		
		public override void Draw(GraphicsDeviceManager graphics, Camera camera)
		{
			viewportSize = new Vector2((float)graphics.GraphicsDevice.Viewport.Width, (float)graphics.GraphicsDevice.Viewport.Height);
			pixelSize = new Vector2(1.0f / viewportSize.X, 1.0f / viewportSize.Y);
			
			Vector2 origin = new Vector2((float)m_texture.Width, (float)m_texture.Height);
			Vector2 tSize;
			// A zero targetSize.X means no size was set, so the texture's own size is used.
			if (targetSize.X == 0)
			{
				tSize = origin;
			}
			else
			{
				tSize = targetSize;
			}
			
			if (m_sprite != null)
			{
				m_sprite.Begin();

				int nSamples = visData.Samples.Count;	
				for (int iSample = 0; iSample<nSamples; iSample++)
				{
					if (iSample%10 == 0)
					{
					// Only every tenth sample is drawn. With 256 samples, sample 10 sits at 10/256
					// of the width, and a frequency of 0.75 places it a quarter of the height from
					// the top.
					m_spritePosition.X = iSample/(float)nSamples*viewportSize.X;
					m_spritePosition.Y = ((1.0f - visData.Frequencies[iSample])*viewportSize.Y);

					Rectangle rect = new Rectangle();
					rect.X = (int)m_spritePosition.X;
					rect.Y = (int)m_spritePosition.Y;
					rect.Height = (int)tSize.Y;
					rect.Width = (int)tSize.X;
					
					float rot = 0;
					
					 m_sprite.Draw(m_texture, rect, null, Color.White, rot, origin/2.0f, SpriteEffects.None, 0.1f);
					} 
					
				}
				
				m_sprite.End();
			}
		}
		
		public override void Update(float time)
		{
			if (MediaPlayer.State == MediaState.Playing)
			{
				MediaPlayer.GetVisualizationData(visData);
			}
			base.Update(time);	
		}
		#endregion
	}
}
