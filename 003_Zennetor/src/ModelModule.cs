using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Zennetor.Graphics;

namespace Zennetor
{
    /// <summary>
    /// Module that draws a single shape. To be used as target in FlowGraph.
    /// </summary>
    public class ModelModule : Module
    {
        #region Attributes

        #region protected

        /// <summary>
        /// The transformation matrix needed for the model.
        /// </summary>
        protected Matrix m_modelTransform = Matrix.Identity;

        /// <summary>
        /// The translation of the model in the world.
        /// </summary>
        protected Vector3 m_translation = new Vector3();

        /// <summary>
        /// Indicates whether the model is currently visible.
        /// </summary>
        protected bool m_visible = true;

        /// <summary>
        /// File name of the model that is rendered.
        /// </summary>
        protected string m_modelName;

        /// <summary>
        /// File name of an offscreen version of the model.
        /// </summary>
        protected string m_offscreenModelName;

        /// <summary>
        /// Effect to be used with the model. Determines what type of Material is used.
        /// </summary>
        protected string m_effectName;

        /// <summary>
        /// The position of the model.
        /// </summary>
        protected Vector3Property m_position;

        /// <summary>
        /// The rotation of the model.
        /// </summary>
        protected QuaternionProperty m_rotation;

        /// <summary>
        /// The scale of the model. For doing nonuniform scaling
        /// (x = scale in x-direction, y = scale in y-direction, z = scale in z-direction)
        /// </summary>
        protected Vector3Property m_scale;

        /// <summary>
        /// The color of the model.
        /// </summary>
        protected Vector3Property m_color;

        /// <summary>
        /// The alpha value of the model
        /// </summary>
        protected FloatProperty m_alpha;

        protected FloatProperty m_vrFishtankScale;

        /// <summary>
        /// The bounding radius of the model.
        /// </summary>
        protected FloatProperty m_boundingRadius;

        protected BoolProperty m_vrFishtank;

        protected BoolProperty m_wafting;

        /// <summary>
        /// If true, an offscreen model should be rendered too, if used with the
        /// offscreen deferred shading, often needed for special glow.
        /// </summary>
        protected bool m_renderOffscreen;

        /// <summary>
        /// Property holding the modelName to be assigned to the model object with id 0.
        /// </summary>
        protected StringProperty m_modelNameProperty;

        /// <summary>
        /// Matrix for transforming the translation of the car into the 
        /// virtual world space.
        /// </summary>
        protected Matrix m_toRealWorldPosition;

        // Variable for the globalTransform of the scene
        protected MatrixProperty m_globalTransform;

        protected MatrixProperty m_worldMatrix;

        protected Effect m_effect;

        protected BoolProperty m_stereoModeProp;
        #endregion

        #region private

        /// <summary>
        /// A Xna Model used for this shape.
        /// </summary>
        private XnaModelShape m_offscreenXnaModel;

        /// <summary>
        /// A Xna Model used for this shape.
        /// </summary>
        private XnaModelShape m_xnaModel;

        #endregion

        #region public

        /// <summary>
        /// A Xna Model used for this shape.
        /// </summary>
        public XnaModelShape XnaModel
        {
            get { return m_xnaModel; }
            set { m_xnaModel = value; }
        }

        /// <summary>
        /// A Xna Model used for this shape that should appear in certain rooms.
        /// </summary>
        protected XnaModelShape m_xnaGlowModel;
        public XnaModelShape XnaGlowModel
        {
            get { return m_xnaGlowModel; }
            set { m_xnaGlowModel = value; }
        }

        #endregion

        #endregion

        #region methods

        /// <summary>
        /// @brief The Initialize method reads needed properties from the Dynob
        /// object and builds the corresponding model object.
        /// </summary>
        public override void Initialize()
        {
            // Properties are looked up by name on the dynob; any that the scene does not define
            // come back null, so later code null-checks most of them before use.
            base.Initialize();
            m_position = (Vector3Property)dynob.GetPropertyByName("position");
            m_rotation = (QuaternionProperty)dynob.GetPropertyByName("rotation");
            m_scale = (Vector3Property)dynob.GetPropertyByName("scale");
            m_color = (Vector3Property)dynob.GetPropertyByName("color");
            m_vrFishtankScale = (FloatProperty)dynob.GetPropertyByName("vrFishtankScale");
            m_vrFishtank = (BoolProperty)dynob.GetPropertyByName("vrFishtank");
            m_boundingRadius = (FloatProperty)dynob.GetPropertyByName("boundingRadius");
            m_wafting = (BoolProperty)dynob.GetPropertyByName("wafting");
            m_modelNameProperty = (StringProperty)dynob.GetPropertyByName("modelName");
            m_alpha = (FloatProperty)dynob.GetPropertyByName("alpha");
            m_worldMatrix = (MatrixProperty) dynob.GetPropertyByName("worldMatrix");

            // Read from the global properties rather than the dynob, so every model follows the
            // same stereo switch.
            m_stereoModeProp = (BoolProperty)GlobalProperties.Instance.GetPropertyByName("stereoMode");

            // Optional; when absent the offscreen flag keeps its default of false.
            BoolProperty renderOffscreen = (BoolProperty)dynob.GetPropertyByName("renderOffscreen");
            if (renderOffscreen != null)
                m_renderOffscreen = renderOffscreen.Value;

            BaseMaterial material = null;
            BaseMaterial glowMaterial = null;
            // m_effectName must already be set by AddParameter("Effect") before Initialize runs;
            // an unknown or unset name falls through to the Neon default.
            switch (m_effectName)
            {
                case "RayLine":
                    material = new RayLineMaterial();
                    material.Initialize(SceneManager.Instance.Effects["RayLine"]);
                    break;
                // Only "neon" and "GroundEffect" create a second glow model; every other branch
                // leaves it null so Draw skips the glow pass.
                case "neon":
                    material = new ColorMaterial();
                    glowMaterial = new ColorMaterial();
                    material.Initialize(SceneManager.Instance.Effects["Neon"]);
                    glowMaterial.Initialize(SceneManager.Instance.Effects["Glow"]);
                    break;
                case "GroundEffect":
                    material = new ColorMaterial();
                    glowMaterial = new ColorMaterial();
                    material.Initialize(SceneManager.Instance.Effects["GroundEffect"]);
                    glowMaterial.Initialize(SceneManager.Instance.Effects["GroundEffect"]);
                    break;
                case "lightning":
                    material = new ColorMaterial();
                    material.Initialize(SceneManager.Instance.Effects["Lightning"]);
                    glowMaterial = null;
                    m_xnaGlowModel = null;
                    break;
                default:
                    material = new ColorMaterial();
                    material.Initialize(SceneManager.Instance.Effects["Neon"]);
                    // Wafting is set only on the default branch here, but Draw overwrites it every
                    // frame whenever the wafting property exists.
                    if ((m_wafting != null) && (m_wafting.Value))
                    {
                        ((ColorMaterial)material).Wafting = true;
                    }
                    glowMaterial = null;
                    m_xnaGlowModel = null;
                    break;
            }

            // A scene "modelName" property overrides any name given through the "ModelName"
            // parameter.
            if (m_modelNameProperty != null)
                m_modelName = m_modelNameProperty.Value;
            m_xnaModel = new XnaModelShape();
            m_xnaModel.Material = material;
            m_xnaModel.Initialize(DynobFactory.Instance.ContentManager,
                DynobFactory.Instance.GraphicsManager, m_modelName);

            if (glowMaterial != null)
            {
                m_xnaGlowModel = new XnaModelShape();
                m_xnaGlowModel.Material = glowMaterial;
                m_xnaGlowModel.Initialize(DynobFactory.Instance.ContentManager,
                    DynobFactory.Instance.GraphicsManager, m_modelName);
            }
            // The radius grows with the largest scale axis so it still encloses the model; with a
            // base radius of 2 and scale (1, 3, 0.5) it becomes 6. This step reads m_scale without
            // a null check.
            if (m_boundingRadius != null)
            {
                m_boundingRadius.Value = m_xnaModel.BoundingRadius *
                    Math.Max(Math.Max(m_scale.Value.X, m_scale.Value.Y), m_scale.Value.Z);
            }

            // Copied once here, so later changes to the global "toRealWorldPosition" matrix do not
            // reach this module. The global transform below is kept as a property and is read
            // fresh every frame.
            m_toRealWorldPosition = 
                ((MatrixProperty)GlobalProperties.Instance.GetPropertyByName("toRealWorldPosition")).Value;

            m_globalTransform = 
                (MatrixProperty)GlobalProperties.Instance.GetPropertyByName("globalTransform");

            if (m_offscreenModelName != null)
            {
                // A ColorMaterial model gives the offscreen model a material of its own on the same
                // effect, so the opaque colour Draw gives it leaves the main model's alpha alone.
                // Other materials are shared, so a colour set on one is seen by the other.
                m_offscreenXnaModel = new XnaModelShape();
                m_offscreenXnaModel.Material = material;
                if (material is ColorMaterial)
                {
                    m_offscreenXnaModel.Material = new ColorMaterial();
                    m_offscreenXnaModel.Material.Initialize(material.Effect);
                }
                m_offscreenXnaModel.Initialize(DynobFactory.Instance.ContentManager,
                    DynobFactory.Instance.GraphicsManager, m_offscreenModelName);
            }
        }

        /// <summary>
        /// Get the transform for the modul.
        /// </summary>
        /// <param name="camera"></param>
        /// <returns></returns>
        public Matrix GetTransform(Camera camera)
        {
            // Uses the buffered position, so the value read is the one buffered for this frame
            // rather than one being written at the same time.
            m_translation = Vector3.Transform(m_position.BufferedValue, m_toRealWorldPosition);

            float vrFishtankScale = 1;
            // Fishtank scaling applies only in stereo mode; otherwise the stored scale is reset to
            // 1 so other readers never see a stale value.
            if ((m_vrFishtank != null) && (m_vrFishtank.Value) && (m_stereoModeProp.Value))
            {
                // Shrinks X and Y toward the view axis with depth. With the eye at z = 5 and the
                // model at z = 1, the factor is (-1 + 5) / 5 = 0.8. An eye at z = 0 divides by
                // zero.
                vrFishtankScale = (-m_translation.Z + camera.EyePosition.Z) / camera.EyePosition.Z;
                m_vrFishtankScale.Value = vrFishtankScale;
            }
            else if (m_vrFishtank != null)
            {
                m_vrFishtankScale.Value = 1f;
            }

            // XNA uses row vectors, so the order is scale, then rotate, then translate, then the
            // group transform, then the global transform. Z is left unscaled so the depth stays
            // the same.
            Matrix transform = Matrix.CreateScale(m_scale.Value) * Matrix.CreateFromQuaternion(m_rotation.BufferedValue) * 
                Matrix.CreateTranslation(new Vector3(m_translation.X * vrFishtankScale, m_translation.Y * vrFishtankScale, m_translation.Z));
    
            if (dynob.Group != null)
            {
                transform *= ((MatrixProperty)dynob.Group.GetPropertyByName("transform")).Value;
            }
            transform *= m_globalTransform.BufferedValue;

            return transform;
        }

        /// <summary>
        /// @brief Draw methode currently only draws a model once. Further work needed
        /// to expand draw function for multiple models (instances).
        /// It either draws the model or hides it, depending on its position attribute. 
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="camera"></param>
        public override void Draw(GraphicsDeviceManager graphics, Camera camera)
        {
            // Only a ColorMaterial has wafting; a RayLine model ignores the wafting property. An
            // offscreen model of a ColorMaterial model has a ColorMaterial of its own.
            if (m_wafting != null && m_xnaModel.Material is ColorMaterial)
            {
                ((ColorMaterial)m_xnaModel.Material).Wafting = m_wafting.Value;
                if (m_offscreenXnaModel != null)
                    ((ColorMaterial)m_offscreenXnaModel.Material).Wafting = m_wafting.Value;
            }
            
            // Computed once and reused for the offscreen and glow models, so all copies stay
            // aligned.
            m_modelTransform = GetTransform(camera);
            m_xnaModel.DoTransform(m_modelTransform);

            
            // Color
            float alpha = 1;
            if (m_alpha != null)
            {
                alpha = m_alpha.Value;
            }
            if (m_color != null)
            {
                if (m_xnaModel.Material is ColorMaterial)
                {
                    ((ColorMaterial)m_xnaModel.Material).Color =
                        new Vector4(m_color.Value, alpha);
                }
                else if (m_xnaModel.Material is RayLineMaterial)
                {
                    ((RayLineMaterial)m_xnaModel.Material).Color =
                        new Vector4(m_color.Value, alpha);
                }
            }

            // Eventually apply transform and color to offscrenn model
            if (m_offscreenXnaModel != null)
            {
                m_offscreenXnaModel.DoTransform(m_modelTransform);
                if (m_color != null)
                {
                    // The offscreen copy is always opaque (alpha 1), whatever the model's alpha.
                    if (m_offscreenXnaModel.Material is ColorMaterial)
                    {
                        ((ColorMaterial)m_offscreenXnaModel.Material).Color =
                            new Vector4(m_color.Value, 1);
                    }
                }
            }

            // Add model to rendering queue
            if (alpha == 1)
            {
                if (m_offscreenXnaModel != null)
                {
                    SceneManager.Instance.EnqueShape(m_xnaModel, m_offscreenXnaModel);
                }
                else
                {
                    // With no separate offscreen model, the flag tells the scene manager whether
                    // to also draw the main model offscreen.
                    SceneManager.Instance.EnqueShape(m_xnaModel, m_renderOffscreen);
                }
            }
            else
            {
                SceneManager.Instance.EnqueAlphaShape(m_xnaModel);
                if (m_offscreenXnaModel != null)
                {
                    SceneManager.Instance.EnqueOffscreenShape(m_offscreenXnaModel);
                }
            }
           
            
            // Without a color property the glow model keeps its material's colour, as the main
            // model does.
            if (m_xnaGlowModel != null)
            {
                m_xnaGlowModel.DoTransform(m_modelTransform);
                if (m_color != null)
                {
                    ((ColorMaterial)m_xnaGlowModel.Material).Color =
                        new Vector4(m_color.Value, alpha);
                }
                if (alpha == 1)
                {
                    SceneManager.Instance.EnqueShape(m_xnaGlowModel);
                }
                else
                {
                    SceneManager.Instance.EnqueAlphaShape(m_xnaGlowModel);
                }
            }
        }

        /// <summary>
        /// Handle initialization parameters. Some parameters can actually
        /// be changed during runtime. Then, they have to be converted to
        /// FlowControlParameters first.
        /// </summary>
        /// <param name="parameter"></param>
        public override void AddParameter(InstanceParameter parameter)
        {
            // Unknown parameter names are silently ignored. Only "Active" is also recorded as an
            // initial parameter.
            switch (parameter.name)
            {
                case "FinishAction":
                    this.FinishAction = (IAction)parameter.value;
                    return;
                case "Active":
                    this.Active = (bool)parameter.value;
                    this.AddInitialParameter(parameter);
                    return;
                case "ModelName":
                    m_modelName = (string)parameter.value;
                    return;
                case "OffscreenModel":
                    m_offscreenModelName = (string)parameter.value;
                    return;
                case "Effect":
                    m_effectName = (string)parameter.value;
                    return;
            }
        }

        #endregion
    }
}
