/*
 * A namespace of CommonControlsLibrary that the main window view model imports with nothing of its in it: an empty
 * namespace isn't written into an assembly, so it is declared here, where it is imported.
 */
namespace CommonControlsLibrary.Interfaces
{
}
