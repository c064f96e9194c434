// Neon look of models and meshes (ColorMaterial; NeonEffect and GlowEffect). "Default" draws the
// object in its Color, brighter toward the silhouette; wafting makes the surface wave. "Glow"
// draws a halo around it: the object pushed outward a few pixels along its normals, added on top.
// GameTime is in milliseconds.
@param float4x4 World
@param float4x4 View
@param float4x4 Projection
@param float GameTime
@param float4 Color 0 1 0 1
@param bool wafting
@technique Default
@pass P0 NeonVS NeonPS
@technique Glow
@pass P0 GlowVS GlowPS blend=Additive depth=DepthRead

@vertex NeonVS
attribute vec4 Position : POSITION0;
attribute vec3 Normal : NORMAL0;
varying vec3 vNormal;

void main()
{
    vec4 position = vec4(Position.xyz, 1.0);
    if (wafting)
        position.xyz += Normal * 0.04 * length(Position.xyz) * sin(GameTime * 0.004 + Position.y * 6.0);
    mat4 worldView = World * View;
    gl_Position = position * worldView * Projection;
    vNormal = (vec4(Normal, 0.0) * worldView).xyz;
    MG_POSFIXUP();
}

@fragment NeonPS
varying vec3 vNormal;

void main()
{
    float size = length(vNormal);
    float facing = size > 0.0 ? abs(vNormal.z) / size : 1.0;
    gl_FragColor = vec4(Color.rgb * (0.6 + 0.8 * (1.0 - facing)), Color.a);
}

@vertex GlowVS
attribute vec4 Position : POSITION0;
attribute vec3 Normal : NORMAL0;
varying vec3 vNormal;

void main()
{
    mat4 worldView = World * View;
    gl_Position = vec4(Position.xyz, 1.0) * worldView * Projection;
    vec2 outward = (vec4(Normal, 0.0) * worldView * Projection).xy;
    if (dot(outward, outward) > 0.0)
        gl_Position.xy += normalize(outward) * 0.015 * gl_Position.w;
    vNormal = (vec4(Normal, 0.0) * worldView).xyz;
    MG_POSFIXUP();
}

@fragment GlowPS
varying vec3 vNormal;

void main()
{
    float size = length(vNormal);
    float facing = size > 0.0 ? abs(vNormal.z) / size : 1.0;
    gl_FragColor = vec4(Color.rgb * facing * facing * 0.7, Color.a);
}
