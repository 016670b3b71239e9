/*
 * Namespaces that files of this library import with nothing of theirs in them (the bitmap extractor
 * is built from the BitmapExtractor project, so ExtractBitmap holds nothing either).
 */
namespace BusinessSystemExternalControlsLibrary.ViewModel.Helpers
{
}

namespace ExtractBitmap
{
}
