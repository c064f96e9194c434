using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zennetor.Graphics
{
    /// <summary>
    /// Organizes Shape to reduce the number of State Changes on graphics card.
    /// The order is Effect -> Material -> Shape.
    /// Maximum number of loaded Materials and to draw Shapes
    /// </summary>
    public class SceneManager
    {
        /// <summary>
        /// Singleton instance
        /// </summary>
        private static readonly SceneManager instance = new SceneManager();

        /// <summary>
        /// Task lock
        /// </summary>
        private object m_lock = new object();

        /// <summary>
        /// Number of currently loaded materials this frame
        /// </summary>
        private int m_numOfMaterials;

        /// <summary>
        /// Number of currently loaded opaque shapes this frame
        /// </summary>
        private int m_numOfShapes;

        /// <summary>
        /// Number of currently loaded alpha shapes this frame
        /// </summary>
        private int m_numOfAlphaShapes;

        /// <summary>
        /// Global light shared accross all shaders
        /// </summary>
        private DirectionalLight m_light = new DirectionalLight();

        /// <summary>
        /// Number of currently loaded offscreen shapes this frame
        /// </summary>
        private int m_numOfOffscreenShapes;

        /// <summary>
        /// Effects to activate in current SM
        /// </summary>
        protected Dictionary<string, BaseEffect> m_effects = new Dictionary<string, BaseEffect>();

        /// <summary>
        /// Clearcolor for scene
        /// </summary>
        private Color m_clearColor = new Color(0, 0, 0);

        /// <summary>
        /// Number of materials to total draw each frame
        /// </summary>
        private int m_maxMaterials = 500;

        /// <summary>
        /// Array with materials to draw this frame
        /// </summary>
        protected BaseMaterial[] m_materials;

        /// <summary>
        /// Number of shapes to total draw each frame
        /// </summary>
        private int m_maxShapes = 1000;

        /// <summary>
        /// Number of offscreen shapes to total draw each frame
        /// </summary>
        private int m_maxOffscreenShapes = 100;

        /// <summary>
        /// Array with shapes to draw this frame
        /// </summary>
        protected BaseShape[] m_shapes;

        /// <summary>
        /// Array with alpha shapes to draw this frame
        /// </summary>
        protected BaseShape[] m_alphaShapes;

        /// <summary>
        /// Array of offscreen shapes to draw
        /// </summary>
        protected BaseShape[] m_offscreenShapes;

        /// <summary>
        /// Hashmap of rendertargets and their cameras
        /// </summary>
        private Dictionary<RenderTarget2D, Camera> m_offscreenRenderMap = new Dictionary<RenderTarget2D, Camera>();

        /// <summary>
        /// SceneManager instance
        /// </summary>
        public static SceneManager Instance
        {
            get { return SceneManager.instance; }
        }

        /// <summary>
        /// Effects of this ShapeManager
        /// </summary>
        public Dictionary<string, BaseEffect> Effects
        {
            get { return m_effects; }
            set { m_effects = value; }
        }

        /// <summary>
        /// Clearcolor of scene
        /// </summary>
        public Color ClearColor
        {
            get { return m_clearColor; }
            set { m_clearColor = value; }
        }

        /// <summary>
        /// Private Constructor to avoid instantiation
        /// </summary>
        private SceneManager()
        {
            m_materials = new BaseMaterial[m_maxMaterials];
            m_shapes = new BaseShape[m_maxShapes];
            m_alphaShapes = new BaseShape[m_maxShapes];
            m_offscreenShapes = new BaseShape[m_maxOffscreenShapes];
        }

        /// <summary>
        /// Register material with SM to refresh in next frame
        /// </summary>
        /// <param name="material"></param>
        public void AddMaterial(BaseMaterial material)
        {
            // Only AddMaterial and the draw methods take this lock; the Enque methods and FrameEnd
            // update the same arrays and counters without it.
            lock (m_lock)
            {
                // Once 500 materials are registered, further materials are silently dropped until
                // FrameEnd clears the array.
                if (m_numOfMaterials < m_maxMaterials)
                    m_materials[m_numOfMaterials++] = material;
            }
        }

        /// <summary>
        /// True if the SM has materials with offscreen textures
        /// </summary>
        /// <returns></returns>
        public bool HasOffscreenRenderTargets()
        {
            // True as long as any render target is registered, whether or not offscreen shapes
            // were enqueued this frame.
            if (m_offscreenRenderMap.Count > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Set global Variables to each shader
        /// </summary>
        /// <param name="effect"></param>
        public void SetGlobals(BaseEffect effect)
        {
            // Called per effect so every shader receives the same shared directional light.
            m_light.InitializeShader(effect.Shader);
        }

        /// <summary>
        /// Enque shape into list for next draw
        /// </summary>
        /// <param name="baseShape"></param>
        public void EnqueShape(BaseShape baseShape)
        {
            // materials used by shape must be enqued first
            if (!m_materials.Contains(baseShape.Material))
            {
                // Contains scans the whole fixed array, including the null tail, so each enqueue
                // costs time proportional to m_maxMaterials.
                if (m_numOfMaterials < m_maxMaterials)
                    m_materials[m_numOfMaterials++] = baseShape.Material;
                else
                    return;
            }

            // shape has material on layer, add to on screen shape
            if (m_numOfShapes < m_maxShapes)
            {
                // The Used flags are set only when the shape fits, so an effect with no enqueued
                // shapes is skipped in Draw.
                m_shapes[m_numOfShapes++] = baseShape;
                baseShape.Material.Used = true;
                baseShape.Material.Effect.Used = true;
            }
        }

        /// <summary>
        /// Enque shape into list for next offscreen draw
        /// </summary>
        /// <param name="baseShape"></param>
        public void EnqueOffscreenShape(BaseShape baseShape)
        {
            // Offscreen shapes share the material list with on-screen shapes, so they count
            // against the same 500 limit.
            if (!m_materials.Contains(baseShape.Material))
            {
                if (m_numOfMaterials < m_maxMaterials)
                    m_materials[m_numOfMaterials++] = baseShape.Material;
                else
                    return;
            }

            // When 100 offscreen shapes are queued, further ones are dropped, but their material
            // stays registered for this frame.
            if (m_numOfOffscreenShapes < m_maxOffscreenShapes)
            {
                m_offscreenShapes[m_numOfOffscreenShapes++] = baseShape;
                baseShape.Material.Used = true;
                baseShape.Material.Effect.Used = true;
            }
        }


        /// <summary>
        /// Enque shape into list for next draw
        /// </summary>
        /// <param name="baseShape"></param>
        public void EnqueShape(BaseShape baseShape, bool offscreen)
        {
            // The shape is queued on screen first, then again for offscreen drawing, so it can
            // take a slot in both arrays.
            EnqueShape(baseShape);
            if (offscreen)
                EnqueOffscreenShape(baseShape);
        }

        /// <summary>
        /// Enque both visible and offscreen shape
        /// </summary>
        /// <param name="baseShape"></param>
        /// <param name="offscreenShape"></param>
        public void EnqueShape(BaseShape baseShape, BaseShape offscreenShape)
        {
            EnqueShape(baseShape);
            EnqueOffscreenShape(offscreenShape);
        }

        /// <summary>
        /// Enque shape for transparent drawing
        /// </summary>
        /// <param name="baseShape"></param>
        public void EnqueAlphaShape(BaseShape baseShape)
        {
            // Alpha shapes share the material list with on-screen shapes, and go into the alpha
            // list that Draw blends after the opaque pass.
            if (!m_materials.Contains(baseShape.Material))
            {
                if (m_numOfMaterials < m_maxMaterials)
                    m_materials[m_numOfMaterials++] = baseShape.Material;
                else
                    return;
            }

            if (m_numOfAlphaShapes < m_maxShapes)
            {
                m_alphaShapes[m_numOfAlphaShapes++] = baseShape;
                baseShape.Material.Used = true;
                baseShape.Material.Effect.Used = true;
            }
        }

        /// <summary>
        /// Clear all queues after each frame and reset usage indicators
        /// </summary>
        public void FrameEnd()
        {
            // Clears the Used flags so an effect or material only draws next frame if a shape
            // enqueues it again.
            for (int i = 0; i < m_numOfMaterials; i++)
            {
                m_materials[i].Used = false;
                m_materials[i].Effect.Used = false;
                // Nulling the slots matters because Contains in the Enque methods and the LINQ
                // counts in Draw scan the whole array.
                m_materials[i] = null;
            }
            m_numOfMaterials = 0;

            for (int i = 0; i < m_numOfShapes; i++)
                m_shapes[i] = null;
            m_numOfShapes = 0;

            for (int i = 0; i < m_numOfAlphaShapes; i++)
                m_alphaShapes[i] = null;
            m_numOfAlphaShapes = 0;

            for (int i = 0; i < m_numOfOffscreenShapes; i++)
                m_offscreenShapes[i] = null;
            m_numOfOffscreenShapes = 0;
        }

        /// <summary>
        /// Draw the current scene
        /// </summary>
        /// <param name="graphics"></param>
        public void Draw(GraphicsDeviceManager graphics, Camera camera, float gameTime)
        {
            lock (m_lock)
            {
                // The opaque pass sets its own blend and depth state because effects such as
                // ParticleEffect change device state in UpdateShaderVariables.
                graphics.GraphicsDevice.BlendState = BlendState.Opaque;
                graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                foreach(var entry in m_effects)
                {
                    BaseEffect effect = entry.Value;
                    if (effect.Used == false)
                        continue;
                    effect.UpdateShaderVariables(camera, gameTime);
                    try
                    {
                        Effect shader = effect.Shader;
                        // pass.Apply is repeated after every material and model matrix change,
                        // because parameter changes reach the device only when a pass is applied.
                        for (int e = 0; e < shader.CurrentTechnique.Passes.Count; e++)
                        {
                            EffectPass pass = shader.CurrentTechnique.Passes[e];
                            pass.Apply();
                            for (int i = 0; i < m_numOfMaterials; i++)
                            {
                                BaseMaterial material = m_materials[i];
                                // Materials are matched to effects by Id, not by reference.
                                if (material.Used == false || material.Effect.Id != effect.Id)
                                    continue;
                                material.UpdateShaderVariables();
                                pass.Apply();
                                for (int j = 0; j < m_numOfShapes; j++)
                                {
                                    BaseShape shape = m_shapes[j];
                                    if (shape.Material != material)
                                        continue;
                                    effect.SetModelMatrix(shape.Transform);
                                    pass.Apply();
                                    shape.Draw(graphics);
                                }
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        ErrorHandler.Report("Exception in Opaque Render: " + e.Message);
                    }
                }

                if (m_numOfAlphaShapes > 0)
                {
                    graphics.GraphicsDevice.BlendState = BlendState.AlphaBlend;

                    foreach (var entry in m_effects)
                    {
                        BaseEffect effect = entry.Value;
                        if (effect.Used == false)
                            continue;
                        effect.UpdateShaderVariables(camera, gameTime);
                        try
                        {
                            Effect shader = effect.Shader;
                            for (int e = 0; e < shader.CurrentTechnique.Passes.Count; e++)
                            {
                                EffectPass pass = shader.CurrentTechnique.Passes[e];
                                pass.Apply();
                                for (int i = 0; i < m_numOfMaterials; i++)
                                {
                                    BaseMaterial material = m_materials[i];
                                    if (material.Used == false)
                                        continue;
                                    // This per-material LINQ scan walks the full alpha array each
                                    // time.
                                    if (m_alphaShapes.Count(s => s != null && s.Material == material) == 0)
                                        continue;
                                    if (material.Effect.Id != effect.Id)
                                        continue;

                                    material.UpdateShaderVariables();
                                    pass.Apply();
                                    // Alpha shapes are drawn ordered by world Z translation,
                                    // ascending, for blending; the order ignores the camera
                                    // direction.
                                    m_alphaShapes.Where(s => s != null).OrderBy(s => s.Transform.Translation.Z).ForEach(
                                        shape =>
                                        {
                                            if (shape.Material != material)
                                                return;
                                            effect.SetModelMatrix(shape.Transform);
                                            pass.Apply();
                                            shape.Draw(graphics);
                                        });
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            ErrorHandler.Report("Exception in Alpha Render: " + e.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draw offscreen textures
        /// </summary>
        /// <param name="graphics"></param>
        public void DrawOffscreenTargets(GraphicsDeviceManager graphics, float gameTime)
        {
            foreach (var target in m_offscreenRenderMap)
            {
                DrawTexture(target.Key, graphics, target.Value, gameTime);
            }
        }

        /// <summary>
        /// Transform scene into texture
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="graphics"></param>
        public void DrawTexture(RenderTarget2D texture, GraphicsDeviceManager graphics, Camera camera, float gameTime)
        {
            // Returns before taking the lock, so counters are read without synchronization.
            if (m_numOfMaterials == 0)
                return;

            if (m_numOfOffscreenShapes == 0)
                return;

            lock (m_lock)
            {
                RenderTarget2D old_target = null;
                // The current target is saved so the previous target and viewport are restored
                // after drawing; a null target restores the back buffer.
                if (graphics.GraphicsDevice.GetRenderTargets().Length > 0)
                    old_target = (RenderTarget2D)graphics.GraphicsDevice.GetRenderTargets()[0].RenderTarget;
                Viewport old_view = graphics.GraphicsDevice.Viewport;

                graphics.GraphicsDevice.SetRenderTarget(texture);
                // Clears both color and depth to 1.0 so the offscreen image does not keep the
                // previous frame.
                graphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, m_clearColor, 1.0f, 0);

                graphics.GraphicsDevice.BlendState = BlendState.Opaque;
                graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

                foreach (var entry in m_effects)
                {
                    BaseEffect effect = entry.Value;
                    if (effect.Used == false)
                        continue;
                    effect.UpdateShaderVariables(camera, gameTime);
                    try
                    {
                        Effect shader = effect.Shader;
                        for (int e = 0; e < shader.CurrentTechnique.Passes.Count; e++)
                        {
                            EffectPass pass = shader.CurrentTechnique.Passes[e];
                            pass.Apply();
                            for (int i = 0; i < m_numOfMaterials; i++)
                            {
                                BaseMaterial material = m_materials[i];
                                if (material.Used == false || material.Effect.Id != effect.Id)
                                    continue;
                                // Materials with no offscreen shape are skipped so their shader
                                // variables are not uploaded needlessly.
                                if (m_offscreenShapes.Count(shape => shape != null && shape.Material == material) == 0)
                                    continue;
                                material.UpdateShaderVariables();
                                pass.Apply();
                                for (int j = 0; j < m_numOfOffscreenShapes; j++)
                                {
                                    BaseShape shape = m_offscreenShapes[j];
                                    if (shape.Material != material)
                                        continue;
                                    effect.SetModelMatrix(shape.Transform);
                                    pass.Apply();
                                    shape.Draw(graphics);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ErrorHandler.Report("Exception in Offscreen Render: " + e.Message);
                    }
                }
                graphics.GraphicsDevice.SetRenderTarget(old_target);
                graphics.GraphicsDevice.Viewport = old_view;
            }
        }

        /// <summary>
        /// Register an offscreen rendertarget
        /// </summary>
        /// <param name="renderTarget"></param>
        /// <param name="camera"></param>
        public void AddOffscreenRender(RenderTarget2D renderTarget, Camera camera)
        {
            // Dictionary.Add throws ArgumentException if the same render target is registered
            // twice.
            m_offscreenRenderMap.Add(renderTarget, camera);
        }

        /// <summary>
        /// Remove given offscreen rendertarget
        /// </summary>
        /// <param name="renderTarget"></param>
        public void RemoveOffscreenRender(RenderTarget2D renderTarget)
        {
            m_offscreenRenderMap.Remove(renderTarget);
        }
    }
}
