// Floor, ceiling and side walls of the background cube (BackGroundCubeMaterial): the offscreen
// render of the scene in BasicTexture, rippling like water speed fast (freqXFactor and
// freqYFactor scale the ripples; side runs them along the wall's other axis), flipped by invertY,
// tinted toward Color and blended with Color's alpha. GameTime is in milliseconds.
@param float4x4 World
@param float4x4 View
@param float4x4 Projection
@param float GameTime
@param float4 Color 0 0 1 0.5
@param texture2D BasicTexture clamp linear
@param float speed 1
@param float freqXFactor 1
@param float freqYFactor 1
@param bool invertY
@param bool side
@technique Default
@pass P0 ReflectionVS ReflectionPS blend=NonPremultiplied depth=Default

@vertex ReflectionVS
attribute vec4 Position : POSITION0;
attribute vec2 TexCoord : TEXCOORD0;
varying vec2 vTexCoord;

void main()
{
    gl_Position = vec4(Position.xyz, 1.0) * World * View * Projection;
    vTexCoord = TexCoord;
    MG_POSFIXUP();
}

@fragment ReflectionPS
varying vec2 vTexCoord;

void main()
{
    vec2 uv = vTexCoord;
    if (invertY)
        uv.y = 1.0 - uv.y;
    vec2 wave = side ? uv.yx : uv;
    float time = GameTime * 0.001 * speed * 3.0;
    uv += 0.006 * vec2(sin(wave.y * 40.0 * freqYFactor + time), sin(wave.x * 40.0 * freqXFactor + time));
    vec4 reflection = texture2D(BasicTexture, uv);
    gl_FragColor = vec4(mix(reflection.rgb, Color.rgb, 0.3), Color.a);
}
