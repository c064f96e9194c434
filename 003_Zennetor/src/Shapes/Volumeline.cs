/*
 * Collects line segments as start/end point pairs and draws each pair as a four-vertex quad
 * through the "shader/VolumeLine" effect. InitLine must run first to load the effect and bind its
 * matrix parameters. Draw stores the camera, then StartLines sets alpha blending, the "Render"
 * technique and the matrices from that camera. DrawLine fills one shared four-vertex array and
 * issues an indexed draw per effect pass. VolumeLineVertex packs the endpoints and per-corner
 * values into a 60-byte layout that matches its vertex declaration.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Zennetor.Shapes
{
  public struct VolumeLineVertex : IVertexType
  {
    /// <summary>
    /// 60 bytes is three Vector4 fields (16 bytes each) plus one Vector3 (12 bytes), which matches
    /// the offsets 0, 16, 32 and 48 in VertexDeclaration.
    /// </summary>
    public const int SizeInBytes = 60;
    private Vector4 startpos;
    private Vector4 endpos;
    private Vector4 param8;
    private Vector3 param9;

    public VolumeLineVertex(Vector4 startpos, Vector4 endpos, Vector4 param8, Vector3 param9)
    {
      this.startpos = startpos;
      this.endpos = endpos;
      this.param8 = param8;
      this.param9 = param9;
    }
    public Vector4 Position
    {
      get { return startpos; }
      set { startpos = value; }
    }

    public Vector4 Endpos
    {
      get { return endpos; }
      set { endpos = value; }
    }

    public Vector4 Param8
    {
      get { return param8; }
      set { param8 = value; }
    }

    public Vector3 Param9
    {
      get { return param9; }
      set { param9 = value; }
    }

    /// <summary>
    /// Offsets must follow the field order; Endpos, Param8 and Param9 go to texture coordinate
    /// channels 0, 1 and 2.
    /// </summary>
    public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
    (
            new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.Position, 0),
            new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 1),
            new VertexElement(48, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 2)
    );

    VertexDeclaration IVertexType.VertexDeclaration
    {
      get { return VertexDeclaration; }
    }
  }

  public class VolumeLine
  {
    // Member Declarations
    private GraphicsDeviceManager m_graphics;
    protected Texture2D m_lineTexture0;

    protected Effect m_lineShader;
    protected EffectParameter m_lineTexture0Par;
    protected EffectParameter m_modelViewProj;
    protected EffectParameter m_modelView;
    protected EffectParameter m_modelMatrix;
    protected EffectParameter m_projection;


    private VertexDeclaration m_vertexDeclaration;
    private float m_scale = 1.0f;
    /// <summary>
    /// Shared by every DrawLine call, so each call overwrites the previous line's corners before it
    /// draws.
    /// </summary>
    private VolumeLineVertex[] vertices = new VolumeLineVertex[4];
    private Zennetor.Graphics.Camera m_camera;

    /// <summary>
    /// Flat list where each even index is a start point and the next odd index is its end; AddLine
    /// always appends both, so the pairing holds.
    /// </summary>
    private List<Vector3> m_lines = new List<Vector3>();


    // Constructor
    public VolumeLine()
    {
    }

    public void AddLine(Vector3 lineStart, Vector3 lineEnd)
    {
      m_lines.Add(lineStart);
      m_lines.Add(lineEnd);
    }

    public void ClearLines()
    {
      m_lines.Clear();
    }




    public void InitLine(ContentManager content, GraphicsDeviceManager graphics)
    {
      m_graphics = graphics;

      // Loading Content
      m_lineShader = content.Load<Effect>("shader/VolumeLine");
      m_modelViewProj = m_lineShader.Parameters["modelViewProj"];
      m_modelView = m_lineShader.Parameters["modelView"];
      m_vertexDeclaration = VolumeLineVertex.VertexDeclaration;
    }

    public void StartLines(double gameTime)
    {
      // Set Render States
      m_graphics.GraphicsDevice.BlendState = BlendState.AlphaBlend;

      // Identity model matrix, so the values set below reduce to the camera's view and view times
      // projection.
      Matrix Mview = Matrix.Identity;

      // Set Shader Parameters
      m_lineShader.CurrentTechnique = m_lineShader.Techniques["Render"];
      // m_camera is only assigned in Draw, so calling StartLines before any Draw dereferences
      // null.
      m_modelView.SetValue(Mview * m_camera.ViewMatrix);
      m_modelViewProj.SetValue(Mview * m_camera.ViewMatrix * m_camera.ProjectionMatrix);
    }

    public void EndLines()
    {
    }

    public virtual void Draw(Zennetor.Graphics.Camera camera, double gameTime)
    {
      m_camera = camera;
      // With the default m_scale of 1, both ends of every line get width 0.15.
      float size = 0.15f * m_scale;
      StartLines(gameTime);
      Vector3 start = new Vector3();
      int i = 0;
      // An even-numbered point is stored as the start; the odd point after it closes the segment
      // and triggers its draw.
      foreach (Vector3 point in m_lines)
      {
        if (i % 2 == 0)
        {
          start = point;
        }
        else 
        {
          DrawLine(start, point, size, size);
        }
        i++;
      }
      EndLines();
    }


    public void DrawLine(Vector3 inFromPos, Vector3 inToPos, float inFromSize, float inToSize)
    {
      // Vertices 0 and 3 sit at the start point and 1 and 2 at the end point, with start and end
      // swapped for the latter; Param9.X holds plus or minus the size, and Param8 Z and W hold 0
      // or 0.25 per corner.
      vertices[0] = new VolumeLineVertex
       (
         new Vector4(inFromPos, 1.0f),
         new Vector4(inToPos, 1.0f),
         new Vector4(inFromSize, inToSize, 0, 0),
         new Vector3(-inFromSize, 0, inFromSize * 0.5f)
       );
      vertices[1] = new VolumeLineVertex
        (
          new Vector4(inToPos, 1.0f),
          new Vector4(inFromPos, 1.0f),
          new Vector4(inToSize, inFromSize, 0.25f, 0),
          new Vector3(inToSize, 0, inFromSize * 0.5f)
        );
      vertices[2] = new VolumeLineVertex
        (
          new Vector4(inToPos, 1.0f),
          new Vector4(inFromPos, 1.0f),
          new Vector4(inToSize, inFromSize, 0.25f, 0.25f),
          new Vector3(-inToSize, 0, inFromSize * 0.5f)
        );
      vertices[3] = new VolumeLineVertex
        (
          new Vector4(inFromPos, 1.0f),
          new Vector4(inToPos, 1.0f),
          new Vector4(inFromSize, inToSize, 0, 0.25f),
          new Vector3(inFromSize, 0, inFromSize * 0.5f)
        );


      int passCount = m_lineShader.CurrentTechnique.Passes.Count;
      for (int passCnt = 0; passCnt < passCount; passCnt++)
      {
        EffectPass pass = m_lineShader.CurrentTechnique.Passes[passCnt];
        pass.Apply();
        // Each of the two triangles is listed in both windings, so one copy survives back-face
        // culling either way; 12 indices give the primitive count of 4.
        m_graphics.GraphicsDevice.DrawUserIndexedPrimitives<VolumeLineVertex>(PrimitiveType.TriangleList, vertices, 0, 4,
          new[]
          {
            0,2,1,
            0,1,2,
            2,0,3,
            2,3,0
          }, 0, 4);
      }
    }
  }
}
