// Ray lines (RayLineMaterial): light pulses run along the line (its texture u) in Color, Speed
// fast, shifted by Distance. BasicTexture, when set, adds its pattern (an unset texture samples
// black). GameTime is in milliseconds.
@param float4x4 World
@param float4x4 View
@param float4x4 Projection
@param float GameTime
@param float4 Color 0 1 0 1
@param texture2D BasicTexture
@param float Speed 1
@param float Distance 0
@technique Default
@pass P0 RayVS RayPS

@vertex RayVS
attribute vec4 Position : POSITION0;
attribute vec2 TexCoord : TEXCOORD0;
varying vec2 vTexCoord;

void main()
{
    gl_Position = vec4(Position.xyz, 1.0) * World * View * Projection;
    vTexCoord = TexCoord;
    MG_POSFIXUP();
}

@fragment RayPS
varying vec2 vTexCoord;

void main()
{
    float phase = (vTexCoord.x + Distance) * 4.0 - GameTime * 0.001 * Speed;
    float pulse = 0.4 + 0.6 * pow(0.5 + 0.5 * sin(phase * 6.2831853), 4.0);
    vec4 pattern = texture2D(BasicTexture, vTexCoord);
    gl_FragColor = vec4(Color.rgb * (pulse + pattern.rgb * pattern.a), Color.a);
}
