/*
 * Declares an internal delegate type for parameterless methods that return nothing.
 */
namespace PatientBrowser
{
    delegate void Invoker();
}
