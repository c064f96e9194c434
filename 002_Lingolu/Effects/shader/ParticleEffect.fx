// Particles (ParticleSystemMaterial, ParticleVertex): each particle is a camera-facing quad whose
// four corners (Corner (-1,-1), (1,-1), (1,1), (-1,1); texture v = 0 at Corner.y = -1) share its
// start position, velocity, random values and birth time (seconds), as in XNA's 3D particle
// sample. The vertex shader moves it along its velocity, slowing or speeding toward EndVelocity,
// falling with Gravity, turning at RotateSpeed, growing from StartSize to EndSize and fading in
// and out over its life (Duration seconds, up to DurationRandomness longer at random). Sizes are
// in world units; ViewportScale turns them into clip space.
@param float4x4 World
@param float4x4 View
@param float4x4 Projection
@param float2 ViewportScale 0.28125 -0.5
@param float CurrentTime
@param float Duration 1
@param float DurationRandomness
@param float3 Gravity
@param float EndVelocity 1
@param float4 MinColor 1 1 1 1
@param float4 MaxColor 1 1 1 1
@param float2 RotateSpeed
@param float2 StartSize 1 1
@param float2 EndSize 1 1
@param texture2D Texture clamp linear
@technique Particles
@pass P0 ParticleVS ParticlePS

@vertex ParticleVS
attribute vec2 Corner : POSITION0;
attribute vec4 Position : POSITION1;
attribute vec3 Velocity : NORMAL0;
attribute vec4 Random : COLOR0;
attribute float Time : TEXCOORD0;
varying vec4 vColor;
varying vec2 vTexCoord;

void main()
{
    float age = (CurrentTime - Time) * (1.0 + Random.x * DurationRandomness);
    float normalizedAge = clamp(age / Duration, 0.0, 1.0);

    // Distance travelled: the integral of a speed going linearly from its start to
    // EndVelocity times it, then the pull of gravity.
    float startVelocity = length(Velocity);
    float endVelocity = startVelocity * EndVelocity;
    float travelled = startVelocity * normalizedAge + (endVelocity - startVelocity) * normalizedAge * normalizedAge * 0.5;
    vec3 position = Position.xyz;
    if (startVelocity > 0.0)
        position += normalize(Velocity) * travelled * Duration;
    position += Gravity * age * normalizedAge;

    gl_Position = vec4(position, 1.0) * World * View * Projection;

    float startSize = mix(StartSize.x, StartSize.y, Random.y);
    float endSize = mix(EndSize.x, EndSize.y, Random.y);
    float size = mix(startSize, endSize, normalizedAge) * Projection[1][1];

    float rotation = mix(RotateSpeed.x, RotateSpeed.y, Random.w) * age;
    float c = cos(rotation);
    float s = sin(rotation);
    vec2 corner = vec2(Corner.x * c - Corner.y * s, Corner.x * s + Corner.y * c);
    gl_Position.xy += corner * size * ViewportScale;

    // Fades in quickly and out slowly; the factor brings the peak near 1.
    vColor = mix(MinColor, MaxColor, Random.z);
    vColor.a *= normalizedAge * (1.0 - normalizedAge) * (1.0 - normalizedAge) * 6.7;
    vTexCoord = (Corner + 1.0) * 0.5;
    MG_POSFIXUP();
}

@fragment ParticlePS
varying vec4 vColor;
varying vec2 vTexCoord;

void main()
{
    gl_FragColor = texture2D(Texture, vTexCoord) * vColor;
}
