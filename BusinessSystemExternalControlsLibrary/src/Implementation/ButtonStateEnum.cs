/*
 * Declares the button states: enabled, disabled or opened.
 */
namespace BusinessSystemExternalControlsLibrary.Implementation
{
    public enum ButtonStateEnum
    {
        Enabled = 0,
        Disabled = 1,
        Opened = 2
    }
}
