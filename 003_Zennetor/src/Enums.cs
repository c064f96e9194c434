/*
 * Declares stereo display modes and a three-level speed setting.
 */
namespace Zennetor
{
    public enum StereoViewMode
    {
        None,
        Anaglyph,
        BlackWhiteAnaglyph,
        FieldInterlaced,
        LineInterlaced,
        HorizontalSpan,
        VerticalSpan,
        /// <summary>
        /// Mono and SBS are aliases with the same values as None and HorizontalSpan.
        /// </summary>
        Mono = None,
        SBS = HorizontalSpan
    }

    public enum SpeedState
    {
        slow,
        normal,
        fast
    }
}
