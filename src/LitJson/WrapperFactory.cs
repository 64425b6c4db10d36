/*
 * Declares a parameterless delegate that creates an IJsonWrapper.
 */
namespace LitJson
{
	public delegate IJsonWrapper WrapperFactory ();
}
