/*
 * Structured output callbacks: Begin and Finish, named starts and ends, coded status, text and
 * comments.
 */
namespace SqlFunctions
{
    internal interface IPathWriter
    {
        void OnStart(string name);

        void OnEnd(string name);

        void OnStatus(int code, string message);

        void OnText(string text);

        void OnComment(string text);

        void Begin();

        void Finish();
    }
}
