/*
 * Binding source kinds: device, key or mouse, after None at 0.
 */
namespace InControl
{
	public enum BindingSourceType : int
	{
		None = 0,
		DeviceBindingSource,
		KeyBindingSource,
		MouseBindingSource
	}
}
