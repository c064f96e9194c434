// Combines the two eye images of the stereo render windows into the screen: a full-screen quad
// given in clip space. Without stereo only the left image shows; with sideBySide the left image
// fills the left half and the right image the right half; with anaglyph the left image gives red
// and the right image green and blue (red/cyan glasses); otherwise the lines interlace, even
// lines (of ySize) from the left image, odd lines from the right.
@param texture2D txLeft clamp linear
@param texture2D txRight clamp linear
@param int ySize 720
@param bool anaglyph
@param bool stereo true
@param bool sideBySide
@technique Render
@pass P0 StereoVS StereoPS blend=Opaque depth=None cull=None

@vertex StereoVS
attribute vec4 Position : POSITION0;
attribute vec2 TexCoord : TEXCOORD0;
varying vec2 vTexCoord;

void main()
{
    gl_Position = vec4(Position.xyz, 1.0);
    vTexCoord = TexCoord;
    MG_POSFIXUP();
}

@fragment StereoPS
varying vec2 vTexCoord;

void main()
{
    vec2 uv = vTexCoord;
    if (!stereo)
        gl_FragColor = texture2D(txLeft, uv);
    else if (sideBySide)
    {
        if (uv.x < 0.5)
            gl_FragColor = texture2D(txLeft, vec2(uv.x * 2.0, uv.y));
        else
            gl_FragColor = texture2D(txRight, vec2(uv.x * 2.0 - 1.0, uv.y));
    }
    else if (anaglyph)
        gl_FragColor = vec4(texture2D(txLeft, uv).r, texture2D(txRight, uv).gb, 1.0);
    else if (mod(floor(uv.y * float(ySize)), 2.0) < 0.5)
        gl_FragColor = texture2D(txLeft, uv);
    else
        gl_FragColor = texture2D(txRight, uv);
}
