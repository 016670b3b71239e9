/*
 * Namespaces of BusinessSystemExternalControlsLibrary and NoahSystemCS_SharedLib that files of this library import with nothing of theirs in them: an
 * empty namespace isn't written into an assembly, so it is declared here, where it is imported.
 */
namespace BusinessSystemExternalControlsLibrary.Validation
{
}

namespace NoahSystemCS_SharedLib.IO
{
}
