/*
 * Nine anchors on a 3x3 grid of left, center and right by top, center and bottom.
 */
namespace InControl
{
	public enum TouchControlAnchor
	{
		TopLeft,
		CenterLeft,
		BottomLeft,
		TopCenter,
		Center,
		BottomCenter,
		TopRight,
		CenterRight,
		BottomRight
	}
}
