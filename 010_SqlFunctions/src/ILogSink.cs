/*
 * Log output with Append and Insert plus parameterless, coded and string Notify members. Notify,
 * Notify2 and Notify3 take identical string arguments, and C# cannot overload on name alone, so
 * they need distinct names.
 */
namespace SqlFunctions
{
    internal interface ILogSink
    {
        void Notify(int code, string message);

        void Append(string text);

        void Insert(string text);

        void Notify2(string message);

        void Notify(string message);

        void Notify3(string message);

        void Notify();

        void Finish();
    }
}
