/*
 * Player slots One to Four, with values 0 to 3.
 */
namespace XInputDotNetPure
{
	public enum PlayerIndex
	{
		One,
		Two,
		Three,
		Four
	}
}
