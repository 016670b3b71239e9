/*
 * Declares the contract for strategies that execute a command binding's behavior with a parameter.
 */
namespace BusinessSystemExternalControlsLibrary.AttachedCommandBehavior
{
    public interface IExecutionStrategy
    {
        CommandBehaviorBinding Behavior { get; set; }

        void Execute(object parameter);
    }
}
