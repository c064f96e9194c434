/*
 * Keeps on-screen text and picture dialogs in a singleton, keyed by integer ids. ShowDialog and
 * ShowPicture only record a description and return its id. CreateWidgets later builds a texture,
 * material and plane shape for each description that has none, and Draw queues the built shapes
 * with the scene manager. HideDialog drops a description and hands a text dialog's texture to a
 * list that Draw disposes. The description map and the dispose list are touched only under m_lock,
 * which every one of these methods takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zennetor.Graphics;

namespace Zennetor
{
  /// <summary>
  /// Shape stays null until CreateWidgets builds it; that null is how CreateWidgets and Draw tell
  /// built dialogs from pending ones.
  /// </summary>
  public class DialogDesc
  {
    public string Text;
    public string bgTextureName;
    public XnaModelShape Shape;
    public float Stretch;
    public string PictureName;
    public enum Type
    {
      Text, Picture
    }
    public Type type;

    public Vector3 Position;
    public float Scale = 1.0f;
    public Vector3 Color;

    public DialogDesc()
    {
    }
  }

  public class GuiManager
  {
    /// <summary>
    /// Dialog ids map to their descriptions; this map is read and changed only under m_lock.
    /// </summary>
    Dictionary<int, DialogDesc> m_widgets = new Dictionary<int, DialogDesc>();
    List<Texture2D> m_disposeList = new List<Texture2D>();

    FlatTextureEffect m_effect;
    Vector3Property m_worldMin;

    private static readonly GuiManager instance;
    public static GuiManager Instance
    {
      get
      {
        return instance;
      }
    }

    static GuiManager()
    {
      instance = new GuiManager();
    }

    /// <summary>
    /// Any exception from the two lookups is caught, which leaves m_effect or m_worldMin null.
    /// </summary>
    private GuiManager()
    {
      try
      {
        m_effect = (FlatTextureEffect)(SceneManager.Instance.Effects["FlatTexture"]);
        m_worldMin = (Vector3Property)(GlobalProperties.Instance.GetPropertyByName("worldMin"));        
      }
      catch
      {

      }
    }

    public int ShowDialog(string text)
    {
      return ShowDialog(text, (string)null);
    }

    public int ShowDialog(string text, string bgTextureName)
    {
      // The default dialog sits at x = 0, y = 0 and z = −worldMin.Z; for example, worldMin.Z = −10
      // places it at (0, 0, 10).
      Vector3 playFieldMid = new Vector3(0, 0, m_worldMin.Value.Z * -1);
      return ShowDialog(text, playFieldMid, 1.0f, new Vector3(0, 0, 1), bgTextureName);
    }

    public int ShowDialog(string text, Vector3 position)
    {
      return ShowDialog(text, position, 1.0f, new Vector3(0, 0, 1));
    }

    public int ShowDialog(string text, Vector3 position, string bgTextureName)
    {
      return ShowDialog(text, position, 1.0f, new Vector3(0, 0, 1), bgTextureName);
    }

    public int ShowDialog(string text, Vector3 position, float scale, Vector3 color)
    {
      return ShowDialog(text, position, scale, color, null);
    }

    int m_index = 0;
    object m_lock = new object();

    public int ShowDialog(string text, Vector3 position, float scale, Vector3 color, string bgTextureName)
    {
      // The counter is pre-incremented from 0, so the first id handed out is 1.
      int returnIndex = ++m_index;
      DialogDesc d = new DialogDesc();
      d.type = DialogDesc.Type.Text;
      d.Text = text;
      d.bgTextureName = bgTextureName;
      d.Shape = null;
      d.Position = position;
      d.Scale = scale;
      d.Color = color;
      lock (m_lock)
      {
        m_widgets.Add(returnIndex, d);
      }
      return returnIndex;
    }

    public int ShowDialog(Texture2D texture)
    {
      return ++m_index;
    }

    public int ShowPicture(string pictureName)
    {
      int returnIndex = ++m_index;
      DialogDesc d = new DialogDesc();
      d.type = DialogDesc.Type.Picture;
      d.PictureName = pictureName;
      d.Shape = null;

      lock (m_lock)
      {
        m_widgets.Add(returnIndex, d);
      }
      return returnIndex;
    }


    public void HideDialog(int id)
    {
      lock (m_lock)
      {
        if (m_widgets.ContainsKey(id))
        {
          DialogDesc desc = m_widgets[id];
          if (desc.Shape != null)
          {
            Texture2D t = ((FlatTextureMaterial)(desc.Shape.Material)).Texture;

            // Only text dialogs give up their texture here, because CreateWidgets generates that
            // texture itself; picture textures come from the content manager and are left alone.
            if (desc.type == DialogDesc.Type.Text)
            {
              // The texture is not disposed at once but queued for Draw, which disposes it under
              // the same lock.
              m_disposeList.Add(t);
              ((FlatTextureMaterial)(desc.Shape.Material)).Texture = null;
              desc.Shape.Material = null;
              desc.Shape = null;
            }
          }
         
          m_widgets.Remove(id);        
        }
      }

    }

    /// <summary>
    /// Builds shapes only for dialogs that still have none, so calling this every frame does no
    /// repeat work. The dialogs are read under the lock that ShowDialog and HideDialog take.
    /// </summary>
    public void CreateWidgets(GraphicsDeviceManager graphics, Camera camera)
    {

      lock (m_lock)
      for (int i = 0; i < m_widgets.Count; i++)
      {
        KeyValuePair<int,DialogDesc> widget = m_widgets.ElementAt(i);
        if (widget.Value.Shape != null)
          continue;
        if (widget.Value.type == DialogDesc.Type.Text)
        {
          Texture2D bgTex = null;
          if (widget.Value.bgTextureName != null)
          {
            bgTex = DynobFactory.Instance.ContentManager.Load<Texture2D>(widget.Value.bgTextureName);
          }

          Texture2D tex = TextToTexture.Instance.CreateDefaultGui(widget.Value.Text, new Color(widget.Value.Color),  new Color(0,0,0), bgTex);

          FlatTextureMaterial mat = new FlatTextureMaterial();
          mat.Color = new Vector4(0, 0, 1, 1);
          mat.Texture = tex;
          mat.Initialize(m_effect);

          XnaModelShape shape = new XnaModelShape();
          shape.Material = mat;
          shape.Initialize(DynobFactory.Instance.ContentManager, graphics, "menu_plane");
          widget.Value.Shape = shape;

          float numLines = 1.0f;
          // The line count is the number of '\n'-separated pieces; for example, "a\nb" counts as
          // 2.
          numLines = widget.Value.Text.Split('\n').Count();

          // The border is taken off before dividing by the line count and added back once; for
          // example, height 100, border 10 and 2 lines give (100 − 20) / 2 + 20 = 60, so
          // visibleLines = 100 / 60 ≈ 1.67.
          float lineHeight = (tex.Height - TextToTexture.Instance.Border.Y * 2) / numLines + TextToTexture.Instance.Border.Y * 2;
          float visibleLines = tex.Height / lineHeight;

          widget.Value.Stretch = (float)tex.Width / (float)tex.Height;

          // Height scales with the line count, and the x-scale by Stretch keeps the texture's
          // width-to-height ratio on the plane before it is moved to the dialog position.
          widget.Value.Shape.Transform = Matrix.CreateScale(0.005f * widget.Value.Scale * visibleLines) * Matrix.CreateScale(widget.Value.Stretch, 1, 1) * Matrix.CreateTranslation(widget.Value.Position);
        }
        else // Picture
        {
          Texture2D tex = DynobFactory.Instance.ContentManager.Load<Texture2D>(widget.Value.PictureName);
          widget.Value.Stretch = (float)tex.Width / (float)tex.Height;

          FlatTextureMaterial mat = new FlatTextureMaterial();
          mat.Color = new Vector4(0, 0, 1, 1);
          mat.Texture = tex;
          mat.Initialize(m_effect);

          XnaModelShape shape = new XnaModelShape();
          shape.Material = mat;
          shape.Initialize(DynobFactory.Instance.ContentManager, graphics, "menu_plane");
          widget.Value.Shape = shape;
          Vector3 posOffset = new Vector3(0, 0, 0);
          // Pictures get a fixed scale of 0.04, and because posOffset is zero they stay at the
          // origin; ShowPicture sets no position or scale.
          widget.Value.Shape.Transform = Matrix.CreateScale(0.04f) * Matrix.CreateScale(widget.Value.Stretch, 1, 1) * Matrix.CreateTranslation(posOffset * -1);

        }
      }
    }

    public void Draw(GraphicsDeviceManager graphics, Camera camera)
    {
      lock (m_lock)
      {
        for (int i = 0; i < m_widgets.Count; i++)
        {
          KeyValuePair<int, DialogDesc> d = m_widgets.ElementAt(i);
          if (d.Value.Shape != null)
          {
            SceneManager.Instance.EnqueShape(d.Value.Shape);
          }
        }

        // Disposal happens after the shapes are queued, under the lock that HideDialog takes to
        // add to the list.
        m_disposeList.ForEach((t) => { t.Dispose(); });
        m_disposeList.Clear();
      }
    }



  }
}
