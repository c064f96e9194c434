/*
 * Builds five flat panels around the box given by the global worldMin and worldMax properties and
 * hands them to the scene manager each frame. Initialize reads the bounds once and creates two
 * 512×512 offscreen targets. It pairs each target with an orthographic camera and registers the
 * pair through AddOffscreenRender. The floor and ceiling materials sample the floor target, both
 * side walls sample the side target, and the back wall uses the grid effect with no texture. Every
 * panel is the same "xyplane" model, placed by its own scale, rotation and translation, and
 * Initialize has to run before Draw, which only enqueues the prepared shapes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Zennetor;
using Zennetor.Graphics;

namespace Lingolu
{
    class BackGroundCube
    {
        XnaModelShape m_floorShape = new XnaModelShape();
        XnaModelShape m_leftSideShape = new XnaModelShape();
        XnaModelShape m_rightSideShape = new XnaModelShape();
        XnaModelShape m_ceilingShape = new XnaModelShape();
        XnaModelShape m_backShape = new XnaModelShape();

        /// <summary>
        /// Both the floor and the ceiling materials sample this target.
        /// </summary>
        RenderTarget2D m_floorReflectionRT;
        /// <summary>
        /// Both side-wall materials sample this target.
        /// </summary>
        RenderTarget2D m_sideReflectionRT;

        /// <summary>
        /// Each camera renders into the target of the same name once the two are paired in
        /// AddOffscreenRender.
        /// </summary>
        Camera m_floorCamera = new Camera();
        Camera m_sideCamera = new Camera();

        /// <summary>
        /// Kept from Initialize, but the panels are built from the Vector3 values copied there, so
        /// later changes to these properties do not move them.
        /// </summary>
        Vector3Property m_worldMinProp;
        Vector3Property m_worldMaxProp;

        public void Initialize(ContentManager content, GraphicsDeviceManager graphicsManager, Camera camera)
        {
            // Both effects are looked up by name and cast. The reflection effect drives four
            // panels and the grid effect only the back wall.
            ReflectionEffect reflectionEffect = (ReflectionEffect)SceneManager.Instance.Effects["Reflection"];
            GridEffect gridEffect = (GridEffect)SceneManager.Instance.Effects["Grid"];

            m_worldMinProp = (Vector3Property)GlobalProperties.Instance.GetPropertyByName("worldMin");
            m_worldMaxProp = (Vector3Property)GlobalProperties.Instance.GetPropertyByName("worldMax");

            Vector3 min = m_worldMinProp.Value;
            Vector3 max = m_worldMaxProp.Value;
            // Extents of the box, e.g. min (-4,-3,-10) and max (4,3,0) give width 8, height 6,
            // depth 10. Note that "height" is taken along Y and "depth" along Z.
            float width = max.X - min.X;
            float height = max.Y - min.Y;
            float depth = max.Z - min.Z;

            // The target has no mipmaps, a colour surface and a 24-bit depth buffer, and its size
            // does not depend on the box or the screen.
            m_floorReflectionRT = new RenderTarget2D(
                graphicsManager.GraphicsDevice,
                512, 
                512,
                false,
                SurfaceFormat.Color,
                DepthFormat.Depth24);

            m_sideReflectionRT = new RenderTarget2D(
                graphicsManager.GraphicsDevice,
                512, 
                512,
                false,
                SurfaceFormat.Color,
                DepthFormat.Depth24);
                    
            // Every material gets the same colour (blue at alpha 0.5). They differ only in
            // Texture, Speed, InvertY and Side, and each is configured before its Initialize call.
            BackGroundCubeMaterial floorMaterial = new BackGroundCubeMaterial();
            floorMaterial.Color = new Vector4(0.0f, 0.0f, 1.0f, 0.5f);
            floorMaterial.Texture = m_floorReflectionRT;
            floorMaterial.Initialize(reflectionEffect);

            BackGroundCubeMaterial ceilingMaterial = new BackGroundCubeMaterial();
            ceilingMaterial.Color = new Vector4(0.0f, 0.0f, 1.0f, 0.5f);
            ceilingMaterial.Texture = m_floorReflectionRT;
            ceilingMaterial.Speed = -1.0f;
            ceilingMaterial.InvertY = true;
            ceilingMaterial.Initialize(reflectionEffect);

            BackGroundCubeMaterial leftSideMaterial = new BackGroundCubeMaterial();
            leftSideMaterial.Color = new Vector4(0.0f, 0.0f, 1.0f, 0.5f);
            leftSideMaterial.Texture = m_sideReflectionRT;
            leftSideMaterial.InvertY = true;
            leftSideMaterial.Side = true;
            leftSideMaterial.Initialize(reflectionEffect);

            BackGroundCubeMaterial rightSideMaterial = new BackGroundCubeMaterial();
            rightSideMaterial.Color = new Vector4(0.0f, 0.0f, 1.0f, 0.5f);
            rightSideMaterial.Texture = m_sideReflectionRT;
            rightSideMaterial.Side = true;
            rightSideMaterial.Speed = -1.0f;
            rightSideMaterial.Initialize(reflectionEffect);

            BackGroundCubeMaterial backMaterial = new BackGroundCubeMaterial();
            backMaterial.Color = new Vector4(0.0f, 0.0f, 1.0f, 0.5f);
            // The back wall samples no reflection target and is initialized with the grid effect
            // instead.
            backMaterial.Texture = null;
            backMaterial.InvertY = true;
            backMaterial.Side = true;
            backMaterial.Speed = 0.50f;

            backMaterial.Initialize(gridEffect);
            m_backShape.Material = backMaterial;            
            m_backShape.Initialize(DynobFactory.Instance.ContentManager, graphicsManager, "xyplane");
            // The back wall keeps the model's XY orientation, scaled to width by height and moved
            // to the far Z bound, e.g. Z = -10 for the example bounds.
            m_backShape.Transform =
                Matrix.CreateScale(width, height, 1) *
                Matrix.CreateTranslation(new Vector3(0, 0, min.Z));

            m_floorShape.Material = floorMaterial;            
            m_floorShape.Initialize(DynobFactory.Instance.ContentManager, graphicsManager, "xyplane");            
            // XNA multiplies row vectors left to right, so the panel is scaled, then rotated, then
            // moved. The -90° turn about X sends local Y to world -Z and local Z to world +Y,
            // laying the plane flat at height min.Y.
            m_floorShape.Transform =
                Matrix.CreateScale(width, depth, 1) *
                Matrix.CreateRotationX(-MathHelper.PiOver2) *
                Matrix.CreateTranslation(new Vector3(0, min.Y, 0));

            m_leftSideShape.Material = leftSideMaterial;
            m_leftSideShape.Initialize(DynobFactory.Instance.ContentManager, graphicsManager, "xyplane");
            // The side walls get depth along their local X, which becomes world Z after the
            // quarter turn about Y.
            m_leftSideShape.Transform =
                Matrix.CreateScale(depth, height, 1) *
                Matrix.CreateRotationY(MathHelper.PiOver2) *
                Matrix.CreateTranslation(new Vector3(min.X, 0, 0));

            m_rightSideShape.Material = rightSideMaterial;
            m_rightSideShape.Initialize(DynobFactory.Instance.ContentManager, graphicsManager, "xyplane");
            m_rightSideShape.Transform =
                Matrix.CreateScale(depth, height, 1) *
                Matrix.CreateRotationY(-MathHelper.PiOver2) *
                Matrix.CreateTranslation(new Vector3(max.X, 0, 0));

            m_ceilingShape.Material = ceilingMaterial;
            m_ceilingShape.Initialize(DynobFactory.Instance.ContentManager, graphicsManager, "xyplane");
            // The +90° turn is the opposite of the floor's, turning the plane the other way before
            // lifting it to max.Y.
            m_ceilingShape.Transform =
                Matrix.CreateScale(width, depth, 1) *
                Matrix.CreateRotationX(MathHelper.PiOver2) *
                Matrix.CreateTranslation(new Vector3(0, max.Y, 0));

            m_floorCamera.Initialize();
            m_floorCamera.StereoMode = StereoViewMode.Mono;
            m_floorCamera.NearPlaneDistance = camera.NearPlaneDistance;
            m_floorCamera.FarPlaneDistance = camera.FarPlaneDistance;
            m_floorCamera.AspectRatio = camera.AspectRatio;
            m_floorCamera.FieldOfView = camera.FieldOfView;
            // The projection is orthographic and sized width by depth, matching the floor's scale,
            // so the render covers the floor plane exactly.
            m_floorCamera.ProjectionMatrix = Matrix.CreateOrthographic(
                max.X - min.X,
                max.Z - min.Z,
                camera.NearPlaneDistance,
                camera.FarPlaneDistance);
            // The eye sits straight above the origin at -min.Y, e.g. (0,3,0) for min.Y = -3,
            // looking down -Y. An up vector along the view direction gives no valid view, so -Z is
            // used.
            m_floorCamera.UpVector = new Vector3(0, 0, -1);
            m_floorCamera.EyePosition = new Vector3(0, -min.Y, 0);
            m_floorCamera.LookAt = Vector3.Zero;
            m_floorCamera.UpdateViewMatrix();


            m_sideCamera.Initialize();
            m_sideCamera.StereoMode = StereoViewMode.Mono;
            m_sideCamera.NearPlaneDistance = camera.NearPlaneDistance;
            m_sideCamera.FarPlaneDistance = camera.FarPlaneDistance;
            m_sideCamera.AspectRatio = camera.AspectRatio;
            m_sideCamera.FieldOfView = camera.FieldOfView;
            // Sized depth by height, which matches the side walls' scale, so the render fills each
            // side plane exactly.
            m_sideCamera.ProjectionMatrix = Matrix.CreateOrthographic(
                depth,
                height,
                camera.NearPlaneDistance,
                camera.FarPlaneDistance);
            m_sideCamera.UpVector = new Vector3(0, 1, 0);
            // The eye is on the left wall's plane, e.g. (-4,0,0) for min.X = -4, looking along +X
            // toward the origin with Y up. Both side walls sample this one render.
            m_sideCamera.EyePosition = new Vector3(min.X, 0, 0);
            m_sideCamera.LookAt = Vector3.Zero;
            m_sideCamera.UpdateViewMatrix();

            // Each target is registered with its camera only after the camera's projection and
            // view matrix are fully set.
            SceneManager.Instance.AddOffscreenRender(m_floorReflectionRT, m_floorCamera);
            SceneManager.Instance.AddOffscreenRender(m_sideReflectionRT, m_sideCamera);
        }

        public void Update(float gameTime)
        {
        }

        public void Draw(GraphicsDeviceManager graphicsManager, Camera camera, float gameTime)
        {
            // The panels never change after Initialize, so the same five shapes are queued on
            // every call.
            SceneManager.Instance.EnqueShape(m_floorShape);
            SceneManager.Instance.EnqueShape(m_leftSideShape);
            SceneManager.Instance.EnqueShape(m_rightSideShape);
            SceneManager.Instance.EnqueShape(m_ceilingShape);
            SceneManager.Instance.EnqueShape(m_backShape);
        }
    }
}
