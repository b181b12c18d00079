/*
 * Declares nine positions in a three-by-three grid, listed row by row from top left to bottom
 * right, as an enum nested in LUI_Core, and mirrors them as constants.
 */
namespace LUI
{
	public partial class LUI_Core
	{
		public enum Position { topLeft, topMiddle, topRight, middleLeft, center, middleRight, bottomLeft, bottomMiddle, bottomRight }
	}

	// Callers outside LUI_Core write LUI.Position.topLeft, or Position.topLeft under using LUI.
	public static class Position
	{
		/// <summary>
		/// Each const has the enum's own type and value, so it can be used wherever
		/// LUI_Core.Position is expected.
		/// </summary>
		public const LUI_Core.Position topLeft = LUI_Core.Position.topLeft, topMiddle = LUI_Core.Position.topMiddle, topRight = LUI_Core.Position.topRight,
			middleLeft = LUI_Core.Position.middleLeft, center = LUI_Core.Position.center, middleRight = LUI_Core.Position.middleRight,
			bottomLeft = LUI_Core.Position.bottomLeft, bottomMiddle = LUI_Core.Position.bottomMiddle, bottomRight = LUI_Core.Position.bottomRight;
	}
}
