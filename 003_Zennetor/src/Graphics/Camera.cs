using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Zennetor.Graphics
{
    /// <summary>
    /// Mono or stereo camera. For stereo, set CurrentEye and call UpdateViewMatrix once for each
    /// eye.
    /// </summary>
    public class Camera
    {
        #region Attributes

        /// <summary>
        /// Position of the eye of the user in cartesian coordinates
        /// </summary>
        private Vector3 m_eyePosition;

        /// <summary>
        /// Direction of upwards in virtual space
        /// </summary>
        private Vector3 m_upVector;

        /// <summary>
        /// Vector the user is looking at
        /// </summary>
        private Vector3 m_lookAt;

        /// <summary>
        /// Horizontal angle of the field of view
        /// </summary>
        private float m_fieldOfView;

        /// <summary>
        /// Ratio of width to height of the display
        /// </summary>
        private float m_aspectRatio;

        /// <summary>
        /// Distance between eye position and near plane
        /// </summary>
        private float m_nearPlaneDistance;

        /// <summary>
        /// Distance between eye position and far plane
        /// </summary>
        private float m_farPlaneDistance;

        /// <summary>
        /// Matrix to project points onto the UV space
        /// </summary>
        private Matrix m_projectionMatrix;

        /// <summary>
        /// Matrix that rotates and translates object to origin
        /// </summary>
        private Matrix m_viewMatrix;

        /// <summary>
        /// Mode in which the virtual space is displayed. Monoscopic,
        /// anaglyph or interlaced.
        /// </summary>
        private StereoViewMode m_stereoMode;

        /// <summary>
        /// distance between both eyes
        /// </summary>
        private float m_eyeDistance;

        /// <summary>
        /// Algorithm used to project objects from the virtual space onto 
        /// the two displays in stereo view mode
        /// </summary>
        private StereoViewProjectionMode m_stereoViewProjectionMode;

        /// <summary>
        /// Eye the virtual world is currently rendered for.
        /// </summary>
        private Eye m_currentEye;

        protected bool m_parallelStereo;

        #endregion


        #region Properties

        /// <summary>
        /// Position of the eye of the user in cartesian coordinates 
        /// </summary>
        public Vector3 EyePosition
        {
            get { return m_eyePosition; }
            set { m_eyePosition = value; }
        }

        public Vector3 UpVector
        {
            get { return m_upVector; }
            set { m_upVector = value; }
        }



        public Vector3 LookAt
        {
            get { return m_lookAt; }
            set { m_lookAt = value; }
        }



        /// <summary>
        /// Horizontal angle of the field of view
        /// </summary>
        public float FieldOfView
        {
            get { return m_fieldOfView; }
            set { m_fieldOfView = value; }
        }



        /// <summary>
        /// Ratio of width to height of the display
        /// </summary>
        public float AspectRatio
        {
            get { return m_aspectRatio; }
            set { m_aspectRatio = value; }
        }



        /// <summary>
        /// Distance between eye position and near plane
        /// </summary>
        public float NearPlaneDistance
        {
            get { return m_nearPlaneDistance; }
            set { m_nearPlaneDistance = value; }
        }



        /// <summary>
        /// Distance between eye position and far plane
        /// </summary>
        public float FarPlaneDistance
        {
            get { return m_farPlaneDistance; }
            set { m_farPlaneDistance = value; }
        }



        /// <summary>
        /// Matrix to project points onto the UV space
        /// </summary>
        public Matrix ProjectionMatrix
        {
            get { return m_projectionMatrix; }
            set { m_projectionMatrix = value; }
        }



        /// <summary>
        /// Matrix that rotates and translates object to origin
        /// </summary>
        public Matrix ViewMatrix
        {
            get { return m_viewMatrix; }
            set { m_viewMatrix = value; }
        }



        /// <summary>
        /// Mode in which the virtual space is displayed, can be either Monoscopic,
        /// Anaglyph or Interlaced.
        /// </summary>
        public StereoViewMode StereoMode
        {
            get { return m_stereoMode; }
            set { m_stereoMode = value; }
        }



        /// <summary>
        /// distance between both eyes
        /// </summary>
        public float EyeDistance
        {
            get { return m_eyeDistance; }
            set { m_eyeDistance = value; }
        }


        /// <summary>
        /// Algorithm used to project objects from the virtual space onto 
        /// the two displays in stereo view mode
        /// </summary>
        public StereoViewProjectionMode StereoProjectionMode
        {
            get { return m_stereoViewProjectionMode; }
            set { m_stereoViewProjectionMode = value; }
        }


        /// <summary>
        /// Eye the virtual world is currently rendered for.
        /// </summary>
        public Eye CurrentEye
        {
            get { return m_currentEye; }
            set { m_currentEye = value; }
        }


        public bool ParallelStereo
        {
            get { return m_parallelStereo; }
            set { m_parallelStereo = value; }
        }
        #endregion


        #region Methods

        /// <summary>
        /// Initializes the camera with default values
        /// </summary>
        public void Initialize()
        {
            // Defaults: the eye looks at the origin from (0, 2, 5) with a 70° field of view.
            m_eyePosition = new Vector3(0, 2, 5);
            m_lookAt = Vector3.Zero;
            m_upVector = Vector3.Up;

            m_fieldOfView = MathHelper.ToRadians(70);         
            m_nearPlaneDistance = 0.001f;
            m_farPlaneDistance = 1000;

            m_aspectRatio = 4.0f / 3.0f;

            m_projectionMatrix = Matrix.Identity;

            m_viewMatrix = Matrix.Identity;

            m_parallelStereo = false;
            // Same default eye distance as GameSettings.
            m_eyeDistance = 0.015f;
            m_currentEye = Eye.Left;

            m_stereoMode = StereoViewMode.None;
            m_stereoViewProjectionMode = StereoViewProjectionMode.ToeInStereo;

            // The projection is built before the view, since the view for sheared stereo may
            // replace the projection.
            UpdateProjectionMatrix();
            UpdateViewMatrix();
        }


        /// <summary>
        /// Update ViewMatrix according to stereo view mode,
        /// UpViewPlaneVector and EyePosition
        /// </summary>
        public void UpdateViewMatrix()
        {
            // Always false, so the sheared-frustum calls below never run and StereoProjectionMode
            // has no effect here.
            bool shear = false;
            // Not in stereo mode
            if (m_stereoMode == StereoViewMode.None)
            {
                m_viewMatrix = Matrix.CreateLookAt(m_eyePosition, m_lookAt, m_upVector);
                return;
            }
            else
            {
                // Physical screen size in metres, used only by the sheared projection.
                Vector2 screenSize = new Vector2(0.52f, 0.303f);
                shear = false;

                // Stereo mode, get eye positions
                Vector3 eyePosition = m_eyePosition;
                Vector3 lookAt = m_lookAt;
                Vector3 upVector = m_upVector;
                Vector3 cameraLookAtVector = lookAt - eyePosition;
                cameraLookAtVector.Normalize();

                Vector3 upView = upVector;
                upView.Normalize();
                Vector3 cameraRight = cameraLookAtVector;
                // Look × up gives the camera's right-hand axis; the up vector must not be parallel
                // to the look direction or this becomes zero.
                cameraRight = Vector3.Cross(cameraRight, upView);
                cameraRight.Normalize();

                Vector3 offset = cameraRight;
                // Each eye moves by half the distance: 0.015 gives ±0.0075 along the right axis.
                offset = offset * m_eyeDistance / 2.0f;

                if (m_currentEye == Eye.Left)
                {
                    // move left eye away
                    eyePosition = eyePosition - offset;

                    // Parallel stereo shifts the target too, so the two views stay parallel.
                    // Otherwise both eyes toe in toward the same lookAt.
                    if (m_parallelStereo)
                    {
                        lookAt = lookAt - offset;
                    }
                    else if (shear)
                    {
                        UpdateProjectionMatrix(-1.0f * offset, new Vector3(0, 0, 0), screenSize);
                    }
                }

                else
                {
                    // move right eye away
                    eyePosition = eyePosition + offset;

                    if (m_parallelStereo)
                    {
                        lookAt = lookAt + offset;
                    }
                    else if (shear)
                    {
                        UpdateProjectionMatrix(offset, new Vector3(0, 0, 0), screenSize);
                    }
                }

                // update view matrix
                m_viewMatrix = Matrix.CreateLookAt(eyePosition, lookAt, upVector);
            }
        }


        /// <summary>
        /// Updates ProjectionMatrix according to FieldOfView, AspectRatio, 
        /// NearPlane- and FarPlaneDistance.
        /// </summary>
        public void UpdateProjectionMatrix()
        {
            // FOV must lie in (0, π) and near must be greater than 0, or XNA throws.
            m_projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                m_fieldOfView,
                m_aspectRatio,
                m_nearPlaneDistance,
                m_farPlaneDistance);
        }


        /// <summary>
        /// Updates ProjectionMatrix according to StereoProjectionMode.
        /// </summary>
        public void UpdateProjectionMatrix(Vector3 eyeOffset, Vector3 screenPosition, Vector2 displaySize)
        {
            // get position of eye
            Vector3 eyePosition = m_eyePosition;
            eyePosition = eyePosition - eyeOffset;

            // Scales the physical screen width to the near plane: 0.52 × 0.001 / 5 = 0.000104. An
            // eye at z = 0 divides by zero.
            float width = displaySize.X * m_nearPlaneDistance / eyePosition.Z;

            // symmetrical 
            float cx1 = width * 0.5f;
            float xmin = -cx1;
            float xmax = cx1;

            // The height is taken from the width and the aspect ratio, so the frustum stays
            // symmetric.
            float cy1 = cx1 / this.m_aspectRatio;
            float ymin = -cy1;
            float ymax = cy1;

            m_projectionMatrix = Matrix.CreatePerspectiveOffCenter(
                xmin, xmax, ymin, ymax, m_nearPlaneDistance, m_farPlaneDistance);
        }

        #endregion


        #region Enums

        /// <summary>
        /// Enum describing the two eyes of a user.
        /// </summary>
        public enum Eye
        {
            Left,
            Right
        }


        /// <summary>
        /// Used to select the way, stereo projections are calculated.
        /// </summary>
        public enum StereoViewProjectionMode
        {
            ///<summary>
            /// The camera position is moved away from the focus point, then
            /// rotated to center the focus point according to the current eye.
            /// </summary>
            ToeInStereo,

            /// <summary>
            /// Not used while UpdateViewMatrix has shear fixed to false.
            /// </summary>
            ShearedViewFrustum
        };
        #endregion

    }
}
