/*
 * Singleton holding a map from file name to texture and the graphics device passed to Initialize.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace Zennetor
{
  public class TextureManager
  {

    Dictionary<string, Texture2D> m_textureHash = new Dictionary<string, Texture2D>();

    private static readonly TextureManager instance;

    GraphicsDevice m_graphics;

    public static TextureManager Instance
    {
      get
      {
        return instance;
      }
    }

    private TextureManager()
    {
    }

    public void Initialize(GraphicsDevice graphics)
    {
      m_graphics = graphics;
    }

    public Texture2D GetResource(string filename)
    {
      bool contains = m_textureHash.ContainsKey(filename);
      // The dictionary indexer throws KeyNotFoundException when the file name is absent.
      return m_textureHash[filename];
    }

    static TextureManager()
    {
      instance = new TextureManager();
    }
  }
}
