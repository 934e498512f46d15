/*
 * Reads an analog value and a boolean state for a given device.
 */
namespace InControl
{
	public interface InputControlSource
	{
		float GetValue( InputDevice inputDevice );
		bool GetState( InputDevice inputDevice );
	}
}
