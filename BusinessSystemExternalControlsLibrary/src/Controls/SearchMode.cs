/*
 * Declares the search modes: instant searching, or searching after a delay.
 */
namespace BusinessSystemExternalControlsLibrary.Controls
{
    public enum SearchMode
    {
        Instant = 0,
        Delayed = 1
    }
}
