// Back wall of the background cube (BackGroundCubeMaterial): a glowing grid in Color that scrolls
// speed fast; freqXFactor and freqYFactor scale the cell count, invertY flips the scroll
// direction, side turns the grid lines to run along the wall's other axis first. GameTime is in
// milliseconds.
@param float4x4 World
@param float4x4 View
@param float4x4 Projection
@param float GameTime
@param float4 Color 0 0 1 0.5
@param texture2D BasicTexture
@param float speed 1
@param float freqXFactor 1
@param float freqYFactor 1
@param bool invertY
@param bool side
@technique Default
@pass P0 GridVS GridPS

@vertex GridVS
attribute vec4 Position : POSITION0;
attribute vec2 TexCoord : TEXCOORD0;
varying vec2 vTexCoord;

void main()
{
    gl_Position = vec4(Position.xyz, 1.0) * World * View * Projection;
    vTexCoord = TexCoord;
    MG_POSFIXUP();
}

@fragment GridPS
varying vec2 vTexCoord;

void main()
{
    vec2 uv = side ? vTexCoord.yx : vTexCoord;
    if (invertY)
        uv.y = 1.0 - uv.y;
    vec2 cells = uv * vec2(16.0 * freqXFactor, 9.0 * freqYFactor);
    cells.y += GameTime * 0.001 * speed;
    vec2 edge = abs(fract(cells) - 0.5);
    float line = smoothstep(0.42, 0.5, max(edge.x, edge.y));
    gl_FragColor = vec4(Color.rgb * (0.15 + line), Color.a * (0.3 + 0.7 * line));
}
