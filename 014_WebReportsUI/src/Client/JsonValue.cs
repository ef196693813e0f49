namespace types
{
    /// <summary>A single value sent to the client as a callback's data ({"v": value}).</summary>
    public class JsonValue<T>
    {
        public T v;

        public JsonValue(T value) { v = value; }
    }
}
