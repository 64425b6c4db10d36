/*
 * Lists why a binding source is rejected: not at all, or as a duplicate on the action or its
 * action set.
 */
namespace InControl
{
	public enum BindingSourceRejectionType
	{
		None,
		DuplicateBindingOnAction,
		DuplicateBindingOnActionSet
	}
}
