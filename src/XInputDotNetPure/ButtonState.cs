/*
 * Button state, with Pressed as 0 and Released as 1.
 */
namespace XInputDotNetPure
{
	public enum ButtonState 
    {
        Pressed,
        Released
	}
}
