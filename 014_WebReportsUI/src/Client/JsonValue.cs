namespace types
{
    /// <summary>A single value sent to the client as a callback's data ({"v": value}).</summary>
    public class j<T>
    {
        public T v;

        public j(T value) { v = value; }
    }
}
