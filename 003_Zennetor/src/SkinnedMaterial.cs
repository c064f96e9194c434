/*
 * Extends the basic material with inputs for skeletal skinning: a joints texture, a joint count
 * and an array of joint matrices, all sent to the shader. InitializeShader caches the three effect
 * parameters, sets the count to 40 and fills 40 identity matrices before the base class does its
 * own setup. UpdateShaderVariables pushes the joint data first and then the base material's
 * values.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Zennetor
{
    public class SkinnedMaterial : BasicMaterial
    {
        protected Texture2D m_jointsTexture;
        protected int m_numOfJoints;
        protected Matrix[] m_jointMatrices;

        protected EffectParameter m_jointsTextureParameter;
        protected EffectParameter m_numOfJointsParameter;
        protected EffectParameter m_jointMatricesParameter;

        public Texture2D JointsTexture
        {
            get { return m_jointsTexture; }
            set { m_jointsTexture = value; }
        }

        public int NumOfJoints
        {
            get { return m_numOfJoints; }
            set { m_numOfJoints = value; }
        }

        public Matrix[] JointMatrices
        {
            get { return m_jointMatrices; }
            set
            {
                // Copies values into the existing array element by element instead of replacing
                // the array. The array must therefore already exist, which InitializeShader
                // ensures. An input longer than the array, more than 40 matrices after
                // initialisation, throws IndexOutOfRangeException.
                for (int i = 0; i < value.Count(); i++ )
                {
                    m_jointMatrices[i] = value[i];
                }
            }
        }

        public override void InitializeShader()
        {
            Microsoft.Xna.Framework.Graphics.Effect effect = m_effect.Shader;
            m_jointsTextureParameter = effect.Parameters["JointsTexture"];
            m_numOfJointsParameter = effect.Parameters["NumOfJoints"];
            m_jointMatricesParameter = effect.Parameters["JointMatrices"];

            // Overwrites any NumOfJoints set earlier. Each joint starts as identity, which leaves
            // vertices unmoved.
            m_numOfJoints = 40;
            m_jointMatrices = new Matrix[40];
            for(int i = 0; i< 40; i++)
            {
                m_jointMatrices[i] = Matrix.Identity;
            }

            // Runs after the joint state is ready, so the base setup sees a full matrix array.
            base.InitializeShader();
        }

        public override void UpdateShaderVariables()
        {
            m_jointsTextureParameter.SetValue(m_jointsTexture);
            m_numOfJointsParameter.SetValue(m_numOfJoints);

            // Matrices are sent only when the count is positive and the array exists.
            if(m_numOfJoints > 0 && m_jointMatrices != null)
                m_jointMatricesParameter.SetValue(m_jointMatrices);
            
            base.UpdateShaderVariables();
        }

        public SkinnedMaterial()
        {
        }
    }
}
