// Two textures side by side on one plane (the two-digit counter, DoubleFlatTextureMaterial):
// LeftTexture fills the left half, RightTexture the right half, tinted by Color.
@param float4x4 World
@param float4x4 View
@param float4x4 Projection
@param float4 Color 0 1 0 1
@param texture2D LeftTexture
@param texture2D RightTexture
@technique Default
@pass P0 DoubleVS DoublePS

@vertex DoubleVS
attribute vec4 Position : POSITION0;
attribute vec2 TexCoord : TEXCOORD0;
varying vec2 vTexCoord;

void main()
{
    gl_Position = vec4(Position.xyz, 1.0) * World * View * Projection;
    vTexCoord = TexCoord;
    MG_POSFIXUP();
}

@fragment DoublePS
varying vec2 vTexCoord;

void main()
{
    vec4 color;
    if (vTexCoord.x < 0.5)
        color = texture2D(LeftTexture, vec2(vTexCoord.x * 2.0, vTexCoord.y));
    else
        color = texture2D(RightTexture, vec2(vTexCoord.x * 2.0 - 1.0, vTexCoord.y));
    gl_FragColor = color * Color;
}
