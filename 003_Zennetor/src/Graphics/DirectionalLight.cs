/*
 * Holds an ambient color and one directional light's direction, diffuse color and specular color,
 * and copies them into a shader's parameters. InitializeShader binds the four parameters by name
 * and pushes the current values. After that, changes to the properties reach the shader only when
 * UpdateShader is called again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zennetor.Graphics
{
    public class DirectionalLight 
    {
        protected Vector3 m_ambientLightColor;
        public Vector3 AmbientLightColor
        {
            get { return m_ambientLightColor; }
            set { m_ambientLightColor = value; }
        }

        protected Vector3 m_dirLight0Direction;
        public Vector3 DirLight0Direction
        {
            get { return m_dirLight0Direction; }
            set { m_dirLight0Direction = value; }
        }

        protected Vector3 m_dirLight0DiffuseColor;
        public Vector3 DirLight0DiffuseColor
        {
            get { return m_dirLight0DiffuseColor; }
            set { m_dirLight0DiffuseColor = value; }
        }

        protected Vector3 m_dirLight0SpecularColor;
        public Vector3 DirLight0SpecularColor
        {
            get { return m_dirLight0SpecularColor; }
            set { m_dirLight0SpecularColor = value; }
        }

        protected EffectParameter m_ambientLightColorParameter;
        protected EffectParameter m_dirLight0DirectionParameter;
        protected EffectParameter m_dirLight0DiffuseColorParameter;
        protected EffectParameter m_dirLight0SpecularColorParameter;

        public DirectionalLight()
        {     
            // default light values
            m_ambientLightColor = new Vector3(0.2f, 0.2f, 0.2f);
            // The default direction is passed to the shader exactly as given, without normalizing.
            m_dirLight0Direction = new Vector3(-1f, -1f, -1f);
            m_dirLight0DiffuseColor = new Vector3(0.5f, 0.5f, 0.5f);
            m_dirLight0SpecularColor = new Vector3(1.0f, 1.0f, 1.0f);
        }

        /// <summary>
        /// The shader must declare AmbientLightColor, DirLight0Direction, DirLight0DiffuseColor and
        /// DirLight0SpecularColor; calling this again with another shader rebinds all four
        /// parameters to that shader.
        /// </summary>
        public void InitializeShader(Effect shader)
        {
            m_ambientLightColorParameter = shader.Parameters["AmbientLightColor"];
            m_dirLight0DirectionParameter = shader.Parameters["DirLight0Direction"];
            m_dirLight0DiffuseColorParameter = shader.Parameters["DirLight0DiffuseColor"];
            m_dirLight0SpecularColorParameter = shader.Parameters["DirLight0SpecularColor"];

            UpdateShader();
        }

        /// <summary>
        /// InitializeShader must run first, because the four parameter fields start null.
        /// </summary>
        public void UpdateShader()
        {
            m_ambientLightColorParameter.SetValue(m_ambientLightColor);
            m_dirLight0DirectionParameter.SetValue(m_dirLight0Direction);
            m_dirLight0DiffuseColorParameter.SetValue(m_dirLight0DiffuseColor);
            m_dirLight0SpecularColorParameter.SetValue(m_dirLight0SpecularColor);
        }
    }

}
