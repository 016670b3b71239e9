namespace BusinessSystemExternalControlsLibrary.AttachedCommandBehavior
{
    /// <summary>
    /// The binding of a command to an element's event that an execution strategy carries out.
    /// </summary>
    public class CommandBehaviorBinding
    {
    }
}
