// Lightning bolts (ColorMaterial; LightningEffect and LightningGlowEffect). "Default" draws the bolt
// white-hot in its core and Color toward the edges, flickering over time; "Glow" draws a
// flickering halo around it like NeonEffect's. GameTime is in milliseconds.
@param float4x4 World
@param float4x4 View
@param float4x4 Projection
@param float GameTime
@param float4 Color 0.6 0.8 1 1
@technique Default
@pass P0 BoltVS BoltPS
@technique Glow
@pass P0 GlowVS GlowPS blend=Additive depth=DepthRead

@vertex BoltVS
attribute vec4 Position : POSITION0;
attribute vec3 Normal : NORMAL0;
varying vec3 vNormal;
varying float vFlicker;

void main()
{
    mat4 worldView = World * View;
    gl_Position = vec4(Position.xyz, 1.0) * worldView * Projection;
    vNormal = (vec4(Normal, 0.0) * worldView).xyz;
    vFlicker = 0.75 + 0.25 * sin(GameTime * 0.06 + Position.y * 4.0) * sin(GameTime * 0.023);
    MG_POSFIXUP();
}

@fragment BoltPS
varying vec3 vNormal;
varying float vFlicker;

void main()
{
    float size = length(vNormal);
    float facing = size > 0.0 ? abs(vNormal.z) / size : 1.0;
    gl_FragColor = vec4(mix(Color.rgb, vec3(1.0), facing * facing) * vFlicker, Color.a);
}

@vertex GlowVS
attribute vec4 Position : POSITION0;
attribute vec3 Normal : NORMAL0;
varying vec3 vNormal;
varying float vFlicker;

void main()
{
    mat4 worldView = World * View;
    gl_Position = vec4(Position.xyz, 1.0) * worldView * Projection;
    vec2 outward = (vec4(Normal, 0.0) * worldView * Projection).xy;
    if (dot(outward, outward) > 0.0)
        gl_Position.xy += normalize(outward) * 0.02 * gl_Position.w;
    vNormal = (vec4(Normal, 0.0) * worldView).xyz;
    vFlicker = 0.6 + 0.4 * sin(GameTime * 0.06 + Position.y * 4.0) * sin(GameTime * 0.023);
    MG_POSFIXUP();
}

@fragment GlowPS
varying vec3 vNormal;
varying float vFlicker;

void main()
{
    float size = length(vNormal);
    float facing = size > 0.0 ? abs(vNormal.z) / size : 1.0;
    gl_FragColor = vec4(Color.rgb * facing * facing * vFlicker, Color.a);
}
