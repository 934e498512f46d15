/*
 * Mouse buttons, axis directions and scroll directions, numbered explicitly from None at 0 to 9.
 */
namespace InControl
{
	#region Public Enums
	public enum Mouse : int
	{
		None,

		LeftButton = 1,

		RightButton = 2,

		MiddleButton = 3,

		NegativeX = 4,
		PositiveX = 5,

		NegativeY = 6,
		PositiveY = 7,

		PositiveScrollWheel = 8,
		NegativeScrollWheel = 9
	}
	#endregion
}
