/*
 * Byte-backed enumeration of four focus-on-load modes, numbered 0 to 3.
 */
namespace LorsaRa.UI.WPF
{
	public enum FocusOnLoadedMode : byte
	{
		Never = 0,
		Once = 1,
		Always = 2,
		OnLoadedAndVisibilityChanged = 3
	}
}
