// Textured planes: menu images and GUI dialogs (FlatTextureMaterial). The texture keeps its own
// colours (dialog text is drawn in its colour into it) and Color's alpha fades it. With HasNoise a
// static of NoiseTexture in Color scrolls over it, NoiseSpeed fast, shifted by NoiseOffset.
// GameTime is in milliseconds.
@param float4x4 World
@param float4x4 View
@param float4x4 Projection
@param float GameTime
@param float4 Color 0 1 0 1
@param texture2D BasicTexture
@param texture2D NoiseTexture wrap linear
@param bool HasNoise
@param float NoiseSpeed 1
@param float NoiseOffset 0
@technique Default
@pass P0 FlatVS FlatPS

@vertex FlatVS
attribute vec4 Position : POSITION0;
attribute vec2 TexCoord : TEXCOORD0;
varying vec2 vTexCoord;

void main()
{
    gl_Position = vec4(Position.xyz, 1.0) * World * View * Projection;
    vTexCoord = TexCoord;
    MG_POSFIXUP();
}

@fragment FlatPS
varying vec2 vTexCoord;

void main()
{
    vec4 color = texture2D(BasicTexture, vTexCoord);
    if (HasNoise)
    {
        float noise = texture2D(NoiseTexture, vTexCoord + vec2(NoiseOffset, GameTime * 0.0002 * NoiseSpeed)).r;
        color.rgb = mix(color.rgb, Color.rgb * (0.5 + noise), 0.25 + 0.25 * noise);
    }
    gl_FragColor = vec4(color.rgb, color.a * Color.a);
}
