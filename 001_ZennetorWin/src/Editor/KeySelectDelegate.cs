/*
 * Signatures of the canvas events for selecting and deleting keys and clicking a track.
 */
namespace ZennetorWin.Editor
{
    public delegate void KlickOnTrackHandler(object sender, KlickOnTrackEventArgs e);
    public delegate void KeySelectHandler(object sender, KeyEventArgs e);
    public delegate void KeyDeleteHandler(object sender, KeyEventArgs e);
}
