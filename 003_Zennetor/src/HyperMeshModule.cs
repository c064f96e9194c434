/*
 * Draws a 4D wireframe read from an XML file as spheres at its vertices and cylinders along its
 * edges. Initialize binds the object's properties and global matrices, sets up a 4D camera, loads
 * the geometry, and creates one sphere per vertex and one cylinder per edge. Each Update feeds a
 * rotation built from five plane angles into the 4D transform and projects the vertices to 3D.
 * Draw places every shape with the object's world transform and queues it as opaque or
 * transparent. While isDying is set, the projected points are pushed outward until the dead flag
 * is raised.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zennetor.Dim4;
using Zennetor.Graphics;

namespace Zennetor
{

    /// <summary>
    /// Module for drawing a 4D mesh projected into 3D
    /// </summary>
    public class HyperMeshModule : Module
    {
        protected bool m_visible = true;

        protected Vector3Property m_position;
        protected QuaternionProperty m_rotation;
        protected Vector3Property m_scale;
        protected Vector3Property m_color;
        protected FloatProperty m_alpha;

        protected Matrix m_modelTransform = Matrix.Identity;
        protected Matrix m_toRealWorldPosition;
        protected MatrixProperty m_globalTransform;

        protected Vector3 m_translation = new Vector3();

        protected MatrixProperty m_worldMatrix;

        protected Effect m_effect;

        private FloatProperty m_xzRotation;
        private FloatProperty m_yzRotation;
        private FloatProperty m_xyRotation;
        private FloatProperty m_xhRotation;
        private FloatProperty m_yhRotation;

        private BoolProperty m_isDying;

        /// <summary>
        /// Multiplier applied to every projected 3D coordinate; it is 1 normally and grows while
        /// the object is dying.
        /// </summary>
        private float m_blowApart = 1;

        private List<XnaModelShape> m_spheres = new List<XnaModelShape>();
        private List<XnaModelShape> m_cylinders = new List<XnaModelShape>();

        /// <summary>
        /// Time of the previous Update, used to work out the time step for the blow-apart growth.
        /// </summary>
        private float m_lastTime = 0;

        /// <summary>
        /// Vertices as loaded (already halved); the transformed and projected lists and the sphere
        /// list share their indices, so all four must keep the same count and order.
        /// </summary>
        public List<Vector4d> m_vertices4dOrig { get; set;}

        public List<Vector4d> m_vertices4dTrans { get; set; }

        public List<Vector3> m_vertices3d { get; set; }

        /// <summary>
        /// Each entry holds two vertex indices; m_edgeTransform holds one placement matrix per edge
        /// and is rebuilt by ProjectTo3d.
        /// </summary>
        public List<int[]> m_edges { get; set; }

        public Matrix[] m_edgeTransform;

        public Camera4d m_camera4d { get; set; }

        /// <summary>
        /// Starts as the unit matrix; Update calls its mult with that frame's rotation on every
        /// call and never rebuilds it.
        /// </summary>
        public Matrix4d m_transform4d { get; set; }

        public override void Initialize()
        {
            base.Initialize();

            // Each cast fixes the type the property must have; a property of another type throws
            // InvalidCastException here.
            m_position = (Vector3Property)dynob.GetPropertyByName("position");
            m_rotation = (QuaternionProperty)dynob.GetPropertyByName("rotation");
            m_scale = (Vector3Property)dynob.GetPropertyByName("scale");
            m_color = (Vector3Property)dynob.GetPropertyByName("color");
            m_alpha = (FloatProperty)dynob.GetPropertyByName("alpha");
            m_worldMatrix = (MatrixProperty)dynob.GetPropertyByName("worldMatrix");
            m_isDying = (BoolProperty)dynob.GetPropertyByName("isDying");
            m_xzRotation = (FloatProperty)dynob.GetPropertyByName("xzRotation");
            m_yzRotation = (FloatProperty)dynob.GetPropertyByName("yzRotation");
            m_xyRotation = (FloatProperty)dynob.GetPropertyByName("xyRotation");
            m_xhRotation = (FloatProperty)dynob.GetPropertyByName("xhRotation");
            m_yhRotation = (FloatProperty)dynob.GetPropertyByName("yhRotation");

            // One material is shared by every sphere and cylinder, so setting its Color in Draw
            // for one shape sets it for all of them.
            ColorMaterial colorMaterial = new ColorMaterial();
            colorMaterial.Initialize(SceneManager.Instance.Effects["Neon"]);

            // The matrix value is copied once here, so later changes to toRealWorldPosition are
            // not seen; globalTransform is kept as a property and read again on every Draw.
            m_toRealWorldPosition = ((MatrixProperty)GlobalProperties.Instance.GetPropertyByName("toRealWorldPosition")).Value;
            m_globalTransform = (MatrixProperty)GlobalProperties.Instance.GetPropertyByName("globalTransform");

            m_transform4d = new Matrix4d();
            m_transform4d.unit();

            m_camera4d = new Camera4d();
            // The camera sits 2 units along X; a wider xFOV lowers the projection distance
            // computed in ProjectTo3d.
            m_camera4d.lookFrom = new Vector4d(2.0f, 0.0f, 0.0f, 0.0f);
            m_camera4d.xFOV = 1.0f;
            m_camera4d.yFOV = 0.5f;
            m_camera4d.zFOV = 0.5f;

            m_vertices3d = new List<Vector3>();
            m_vertices4dOrig = new List<Vector4d>();
            m_vertices4dTrans = new List<Vector4d>();
            m_edges = new List<int[]>();
            
            // Must run before the two loops below, because the number of spheres and cylinders
            // comes from the vertex and edge lists it fills.
            LoadGeometry("content/hypercube.xml");

            for (int i = 0; i < m_vertices3d.Count; i++)
            {
                XnaModelShape sphere = new XnaModelShape();
                sphere.Material = colorMaterial;
                sphere.Initialize(DynobFactory.Instance.ContentManager, DynobFactory.Instance.GraphicsManager, "models/sphere_reduced");
                m_spheres.Add(sphere);
            }

            for (int i = 0; i < m_edges.Count; i++)
            {
                XnaModelShape cylinder = new XnaModelShape();
                cylinder.Material = colorMaterial;
                cylinder.Initialize(DynobFactory.Instance.ContentManager, DynobFactory.Instance.GraphicsManager, "models/cylinder");
                m_cylinders.Add(cylinder);
            }
        }

        public override void Update(float time)
        {
            base.Update(time);

            float delta = time - m_lastTime;
            m_lastTime = time;

            if (m_isDying.Value)
            {
                // Grows by 0.2 per 16.6 time units, so a step of 33.2 adds 0.4; going from 1 to
                // past 20 takes about 95 steps of 16.6.
                m_blowApart += 0.2f * delta / 16.6f;
                // Once past 20 the object is marked dead and the dying state and multiplier are
                // reset, so a later isDying starts again from 1.
                if (m_blowApart > 20)
                {
                    ((BoolProperty)dynob.GetPropertyByName("dead")).Value = true;
                    m_isDying.Value = false;
                    m_blowApart = 1f;
                }
            }

            Matrix4d rotation = new Matrix4d();

            rotation.xzrot(m_xzRotation.Value);
            rotation.yzrot(m_yzRotation.Value);
            rotation.xyrot(m_xyRotation.Value);
            rotation.xhrot(m_xhRotation.Value);
            rotation.yhrot(m_yhRotation.Value);

            // Applied before projecting so the new vertex positions come from this frame's
            // transform.
            m_transform4d.mult(rotation);

            ProjectTo3d();
        }

        public Matrix GetTransform(Camera camera)
        {
            // The buffered position is mapped into real-world coordinates before it is used as the
            // translation.
            m_translation = Vector3.Transform(m_position.BufferedValue, m_toRealWorldPosition);

            // XNA uses row vectors, so this scales first, then rotates, then translates, and the
            // global transform is applied last.
            Matrix localWorld = Matrix.CreateScale(m_scale.Value)
                * Matrix.CreateFromQuaternion(m_rotation.BufferedValue)
                 * Matrix.CreateTranslation(new Vector3(m_translation.X, m_translation.Y, m_translation.Z));

            localWorld *= m_globalTransform.BufferedValue;
            return localWorld;
        }

        public override void Draw(GraphicsDeviceManager graphics, Camera camera)
        {
            m_modelTransform = GetTransform(camera);

            for (int i = 0; i < m_spheres.Count; i++)
            {
                // Each sphere is shrunk to 0.2 of its model size and centred on its projected
                // vertex before the object's transform.
                Matrix t = Matrix.CreateScale(new Vector3(0.2f, 0.2f, 0.2f))
                                                        * Matrix.CreateTranslation(m_vertices3d[i])
                                                        * m_modelTransform;
                m_spheres[i].DoTransform(t);

                float alpha = 1;

                if (m_alpha != null)
                    alpha = m_alpha.Value;

                if (m_color != null)
                    ((ColorMaterial)m_spheres[i].Material).Color = new Vector4(m_color.Value, alpha);

                // Only an alpha of exactly 1 counts as opaque; any other value sends the shape to
                // the transparent queue.
                if (alpha == 1)
                    SceneManager.Instance.EnqueShape(m_spheres[i]);
                else
                    SceneManager.Instance.EnqueAlphaShape(m_spheres[i]);
            }

            // Edges are hidden while dying, so only the vertex spheres are seen flying apart.
            if (!m_isDying.Value)
            {
                for (int i = 0; i < m_cylinders.Count; i++)
                {
                    Matrix t = Matrix.CreateScale(new Vector3(1.0f, 1.0f, 1.0f))
                                                            * m_edgeTransform[i]
                                                            * m_modelTransform;
                    m_cylinders[i].DoTransform(t);

                    float alpha = 1;

                    if (m_alpha != null)
                        alpha = m_alpha.Value;

                    if (m_color != null)
                        ((ColorMaterial)m_cylinders[i].Material).Color = new Vector4(m_color.Value, alpha);

                    if (alpha == 1)
                        SceneManager.Instance.EnqueShape(m_cylinders[i]);
                    else
                        SceneManager.Instance.EnqueAlphaShape(m_cylinders[i]);
                }
            }
        }

        /// <summary>
        /// Reads every FourDGeometry element and its vertex and edge children. A vertex's coords
        /// attribute holds four comma-separated numbers, parsed with the invariant culture and
        /// halved, so "1,-1,1,-1" becomes (0.5, -0.5, 0.5, -0.5). An edge's index attribute holds
        /// two vertex indices. Any exception during loading is caught, leaving whatever was added
        /// before it.
        /// </summary>
        public void LoadGeometry(string filename)
        {
            try
            {
                XDocument levelDoc = XDocument.Load(filename);
                var nfi = System.Globalization.CultureInfo.InvariantCulture.NumberFormat;

                levelDoc.Elements("FourDGeometry").ForEach(geoNode =>
                {
                    geoNode.Elements().ForEach((child) =>
                    {
                        switch (child.Name.ToString())
                        {
                            case "vertex":
                                {
                                    string[] coords = child.Attribute("coords").Value.Split(',');

                                    Vector4d vertex = new Vector4d
                                        (float.Parse(coords[0], nfi) * 0.5f,
                                        float.Parse(coords[1], nfi) * 0.5f,
                                        float.Parse(coords[2], nfi) * 0.5f,
                                        float.Parse(coords[3], nfi) * 0.5f);
                                    m_vertices4dOrig.Add(vertex);
                                    m_vertices4dTrans.Add(vertex);
                                    m_vertices3d.Add(new Vector3(0, 0, 0));
                                    break;
                                }
                            case "edge":
                                {
                                    string[] indices = child.Attribute("index").Value.Split(',');
                                    int[] index = new int[2];
                                    index[0] = int.Parse(indices[0]);
                                    index[1] = int.Parse(indices[1]);
                                    m_edges.Add(index);
                                    break;
                                }
                        }
                    });
                });
            }
            catch (Exception) { }

            // Sized only after loading so it matches the edge count, then filled right away so
            // Draw has valid vertices and edge matrices before the first Update.
            m_edgeTransform = new Matrix[m_edges.Count];
            ProjectTo3d();
        }

        public void ProjectTo3d()
        {
            List<Vector4d> vertices = m_vertices4dTrans;
            // The transform is applied to the original vertices each time, so the stored
            // transformed list is recomputed rather than transformed again.
            m_transform4d.transform(ref vertices, m_vertices4dOrig);
            m_vertices4dTrans = vertices;
            Vector4d fromCamera;
            float len;

            Matrix4d basisT = m_camera4d.transformMatrix;
            // Distance of the projection plane: with xFOV 1.0 this is 1 / tan(0.5), about 1.83.
            double dist = 1.0 / Math.Tan(m_camera4d.xFOV / 2.0f);
            for (int i = 0; i < m_vertices4dTrans.Count; i++)
            {
                fromCamera = m_vertices4dTrans[i] - m_camera4d.lookFrom;
                // The offset from the camera is multiplied by the camera's H column to get its
                // depth; dividing by it gives the perspective scale, so farther points land nearer
                // the centre.
                len = (float)(dist / (fromCamera * basisT.getHCol()));
                m_vertices3d[i] = new Vector3(
                    len * (fromCamera * basisT.getXCol()),
                    len * (fromCamera * basisT.getYCol()),
                    len * (fromCamera * basisT.getZCol())) * m_blowApart;
            }

            for (int i = 0; i < m_edges.Count; i++)
            {
                // The cylinder for this edge runs from the first vertex to the second.
                Vector3 direction = m_vertices3d[m_edges[i][1]] - m_vertices3d[m_edges[i][0]];
                float distance = direction.Length();
                direction.Normalize();

                // Stretches the cylinder model along Z by the edge length.
                Vector3 scale = new Vector3(1, 1, distance);
                // The midpoint of the edge, where the cylinder is centred.
                Vector3 position = m_vertices3d[m_edges[i][0]] + 0.5f * distance * direction;
                Vector3 axe = new Vector3(0, 0, 1);
                Vector3 axe2 = direction;
                Quaternion quaternion = Quaternion.Identity;

                // Rounding can push the dot product of the two unit vectors slightly past 1 or -1,
                // which would make Acos return NaN.
                float tdir = Vector3.Dot(axe, axe2);

                if (tdir > 1)
                    tdir = 1;

                if (tdir < -1)
                    tdir = -1;

                float theta = (float)Math.Acos(tdir);
                // When the edge is parallel to Z in either direction, sin(theta) is 0 and the
                // quaternion stays the identity.
                if (Math.Sin(theta) != 0f)
                {
                    // phi equals 1 / (2 cos(theta/2)), so dir is the unit vector halfway between Z
                    // and the edge; with W = 0 the quaternion is a half turn about that axis,
                    // which carries Z onto the edge. For an edge along X, dir is (0.707, 0,
                    // 0.707).
                    float phi = (float)(Math.Sin(theta / 2) / Math.Sin(theta));
                    Vector3 dir = axe * phi + axe2 * phi;
                    quaternion.X = (float)Math.Sin(Math.PI / 2) * dir.X;
                    quaternion.Y = dir.Y;
                    quaternion.Z = dir.Z;
                    quaternion.W = (float)Math.Cos(Math.PI / 2);
                }

                m_edgeTransform[i] = Matrix.CreateTranslation(position) * Matrix.CreateFromQuaternion(quaternion);
                // Stretch along Z, turn Z onto the edge, then move to the midpoint.
                m_edgeTransform[i] = Matrix.CreateScale(scale)
                                                        * Matrix.CreateFromQuaternion(quaternion)
                                                        * Matrix.CreateTranslation(position);
            }
        }

        /// <summary>
        /// Only FinishAction and Active are used; Active is also recorded as an initial parameter,
        /// and every other name is ignored.
        /// </summary>
        public override void AddParameter(InstanceParameter parameter)
        {
            switch (parameter.name)
            {
                case "FinishAction":
                    FinishAction = (IAction)parameter.value;
                    break;
                case "Active":
                    Active = (bool)parameter.value;
                    AddInitialParameter(parameter);
                    break;
                default:
                    break;
            }
        }
    }
}
