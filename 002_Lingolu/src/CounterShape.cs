/*
 * Shows a two-digit number on a flat model through a two-texture material: the tens digit goes on
 * the left texture and the ones digit on the right, each taken from ten digit textures rendered in
 * advance. Initialize must run first, because it creates the material and the digit textures that
 * UpdateCounter swaps in.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Zennetor;

namespace Lingolu
{
    public class CounterShape : XnaModelShape
    {
        private Texture2D[] m_digitTexture=new Texture2D[10];
        /// <summary>
        /// Starts at -1 so the first UpdateCounter call always sets the textures; later calls with
        /// the same number change nothing.
        /// </summary>
        private int currentNumber=-1;

        public void Initialize(ContentManager content, GraphicsDeviceManager graphics)
        {
            m_material=new DoubleFlatTextureMaterial();
            m_material.Initialize(Zennetor.Graphics.SceneManager.Instance.Effects["CounterEffect"]);

            base.Initialize(content, graphics, "menu_plane");

            // create digit textures
            TextToTexture.Instance.SetFontByName("BigDigit");
            TextToTexture.Instance.SetFixedSize(130, 260);
            for (int i = 0; i < 10; i++)
            {
                m_digitTexture[i] = TextToTexture.Instance.CreateDefaultGui(i.ToString(),new Color(0.25f, 0.5f, 0.6f) * 1.0f,new Color(0,0,0));
            }
            TextToTexture.Instance.SetDefaultFont();
            TextToTexture.Instance.SetDynamicSize();
        }
       
        public void UpdateCounter(int number,float colorFactor)
        {
            if(number!=currentNumber)
            {
                currentNumber=number;
                // For 47 the first digit is 47/10 = 4 and the second is 47 - 40 = 7; number must
                // stay within 0..99 for both to index the ten textures.
                int firstDigit = currentNumber / 10;
                int secondDigit = currentNumber - 10* firstDigit;

                ((DoubleFlatTextureMaterial)m_material).Color = new Vector4(1.0f, 1.0f, 1.0f, 0.8f);
                ((DoubleFlatTextureMaterial)m_material).LeftTexture = m_digitTexture[firstDigit];
                ((DoubleFlatTextureMaterial)m_material).RightTexture = m_digitTexture[secondDigit];
            }
        }
    }
}
