/*
 * Enumerations for menu layout and text settings; Visibility is stored as a byte, the rest as int.
 */
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Menu
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1,
	}

	public enum Visibility : byte
	{
		Visible = 0,
		Hidden = 1,
		Collapsed = 2,
	}

	public enum TextAlignment
	{
		Left = 0,
		Right = 1,
		Center = 2,
		Justify = 3,
	}

	public enum TextWrapping
	{
		WrapWithOverflow = 0,
		NoWrap = 1,
		Wrap = 2,
	}
}
