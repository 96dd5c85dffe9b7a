// Stand-in for the PreciseLocale plugin: the device's region, here the machine's. A machine with no
// region set (.NET's invariant region "IV") answers "", which the game reads as unknown.
using System.Globalization;

public static class PreciseLocale
{
	public static string GetRegion()
	{
		string region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
		return region == "IV" ? string.Empty : region ?? string.Empty;
	}
}
