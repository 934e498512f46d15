/*
 * Binding rejection reasons: None is 0, then the two duplicate cases are 1 and 2.
 */
namespace InControl
{
	public enum BindingSourceRejectionType : int
	{
		None = 0,
		DuplicateBindingOnAction,
		DuplicateBindingOnActionSet
	}
}
