/*
 * Button-style state: held now, pressed, released, and changed flags.
 */
namespace InControl
{
	public interface IInputControl
	{
		bool IsPressed { get; }
		bool WasPressed { get; }
		bool WasReleased { get; }
		bool HasChanged { get; }
	}
}
