// Textured model (the menu plane): BasicTexture tinted by Color.
@param float4x4 World
@param float4x4 View
@param float4x4 Projection
@param float4 Color 1 1 1 1
@param texture2D BasicTexture
@technique Default
@pass P0 ImageVS ImagePS

@vertex ImageVS
attribute vec4 Position : POSITION0;
attribute vec2 TexCoord : TEXCOORD0;
varying vec2 vTexCoord;

void main()
{
    gl_Position = vec4(Position.xyz, 1.0) * World * View * Projection;
    vTexCoord = TexCoord;
    MG_POSFIXUP();
}

@fragment ImagePS
varying vec2 vTexCoord;

void main()
{
    gl_FragColor = texture2D(BasicTexture, vTexCoord) * Color;
}
