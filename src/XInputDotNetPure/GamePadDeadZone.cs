/*
 * Dead-zone modes: circular, independent per axis, or none.
 */
namespace XInputDotNetPure
{
	public enum GamePadDeadZone 
	{
		Circular,
		IndependentAxes,
		None
	}
}
