// Stand-in for PixelCrushers: the game only imports the namespace (using PixelCrushers;), and a
// namespace exists for another assembly only while it declares a type.
namespace PixelCrushers
{
	internal static class NamespaceMarker
	{
	}
}
