/*
 * Declares exporter delegates that write a value to a JsonWriter and importer delegates that
 * convert an input, each in an object-typed internal form and a public generic form.
 */
namespace LitJson {
    internal delegate void ExporterFunc (object obj, JsonWriter writer);
    public delegate void ExporterFunc<T> (T obj, JsonWriter writer);

    internal delegate object ImporterFunc (object input);
    public delegate TValue ImporterFunc<TJson,TValue> (TJson input);
}
