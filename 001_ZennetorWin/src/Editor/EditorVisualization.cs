/*
 * Editor-wide singleton that draws marker spheres and cubes held in two public lists. Initialize
 * must run first to load the models and set their fixed scale transforms. Each Draw then renders
 * every list entry: it rewrites the mesh effects with that entry's colour and world matrix, then
 * draws the mesh.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;

namespace ZennetorWin.Editor
{
    public class EditorVisualization
    {
        private static readonly EditorVisualization instance = new EditorVisualization();
        public static EditorVisualization Instance { get { return instance; } }

        /// <summary>
        /// Callers fill or replace these lists; Draw reads them each time it runs.
        /// </summary>
        protected List<DebugSphere> m_spheres = new List<DebugSphere>();
        public List<DebugSphere> Spheres { get { return m_spheres; } set { m_spheres = value; } }

        protected List<DebugCube> m_cubes = new List<DebugCube>();
        public List<DebugCube> Cubes { get { return m_cubes; } set { m_cubes = value; } }


        #region Debug Model Members

        /// <summary>
        /// Loaded in Initialize. Draw dereferences these models, so it must not run before
        /// Initialize while the lists hold entries.
        /// </summary>
        private Model m_sphereModel;
        private Matrix m_sphereTransform = Matrix.Identity;

        private Model m_cubeModel;
        private Matrix m_cubeTransform = Matrix.Identity;

        private Model m_coordinateModel;
        private Matrix m_coordinateTransform = Matrix.Identity;
        #endregion
        
        private EditorVisualization()
        {
        }

        /// <summary>
        /// Each scale factor is folded into the model's world matrix at draw time. For example, a
        /// sphere at (1, 2, 3) is drawn at 0.004 of its model size, centred there.
        /// </summary>
        public void Initialize(Microsoft.Xna.Framework.Content.ContentManager content, GraphicsDevice device)
        {
            m_coordinateModel = content.Load<Model>("coordinate");
            m_coordinateTransform = Matrix.CreateScale(0.03f);

            m_sphereModel = content.Load<Model>("debugSphere");
            m_sphereTransform = Matrix.CreateScale(0.004f);

            m_cubeModel = content.Load<Model>("cube");
            m_cubeTransform = Matrix.CreateScale(0.003f);
        }

        public void Draw(GraphicsDeviceManager graphic, Zennetor.Graphics.Camera camera)
        {
            foreach (DebugSphere sphere in m_spheres)
            {
                foreach (ModelMesh mesh in m_sphereModel.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        // The cast assumes the sphere model uses BasicEffect. The effects belong
                        // to the shared model, so they are set again for every sphere before
                        // mesh.Draw.
                        BasicEffect basicEffect = (BasicEffect)effect;
                        basicEffect.EnableDefaultLighting();
                        basicEffect.DiffuseColor = sphere.Color;
                        basicEffect.World = m_sphereTransform * Matrix.CreateTranslation(sphere.Position);
                        basicEffect.View = camera.ViewMatrix;
                        basicEffect.Projection = camera.ProjectionMatrix;
                    }
                    mesh.Draw();
                }
            }

            foreach (DebugCube cube in m_cubes)
            {
                foreach (ModelMesh mesh in m_cubeModel.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        BasicEffect basicEffect = (BasicEffect)effect;
                        basicEffect.EnableDefaultLighting();
                        basicEffect.DiffuseColor = cube.Color;
                        // XNA multiplies row vectors left to right: scale, then rotate, then move
                        // to the cube's position.
                        basicEffect.World = m_cubeTransform * Matrix.CreateFromQuaternion(cube.Rotation) * Matrix.CreateTranslation(cube.Position);
                        basicEffect.View = camera.ViewMatrix;
                        basicEffect.Projection = camera.ProjectionMatrix;
                    }
                    mesh.Draw();
                }
            }
        }
    }
}
