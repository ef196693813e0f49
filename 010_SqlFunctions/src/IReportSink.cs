/*
 * Notification sink layered on IShellCommands, built almost entirely from Notify variants.
 */
namespace SqlFunctions
{
    internal interface IReportSink : IShellCommands
    {
        void Notify(int code, string message);

        void Notify(string source, int code, string message);

        /// <summary>
        /// Notify2 and Notify3 reuse the (int, string) signature of Notify. C# cannot overload on
        /// name alone, so the same arguments need distinct names; Notify2 with an int or with a
        /// source follows the same rule.
        /// </summary>
        void Notify2(int code, string message);

        void Notify(int code);

        void Notify3(int code, string message);

        void Notify(string name, string value);

        void Notify(int code, string message, string detail);

        void Notify(string message, bool[] flags);

        void Notify(string name, string type, string source, string target, string detail, bool accept);

        void Notify2(string source, int code, string message);

        void Notify2(int code);

        /// <summary>
        /// Matches the direction, offset, length and data of IChannelBase.RaiseBlock.
        /// </summary>
        void Notify(int direction, long offset, int length, byte[] data);
    }
}
