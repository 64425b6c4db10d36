/*
 * Declares parameterless factory delegates, one returning object and one returning T.
 */
namespace LitJson {
    internal delegate object FactoryFunc ();
    public delegate T FactoryFunc<T> ();
}
