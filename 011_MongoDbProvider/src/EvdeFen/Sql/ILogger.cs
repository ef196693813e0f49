/*
 * Writes log entries at an integer level with a code. An entry can be text, raw bytes (the whole
 * array or an offset and length slice), or a format string with string arguments. Each form has an
 * overload that adds module and submodule names.
 */
namespace EvdeFen.Sql
{
    public interface ILogger
    {
        void Log(int logLevel, string code, string message);
        void Log(int logLevel, string code, string message, string module, string subModule);

        void Log(int logLevel, string code, byte[] message);
      
        void Log(int logLevel, string code, byte[] message, string module, string subModule);

        void Log(int logLevel, string code, byte[] message, int offset, int length);
       
        void Log(int logLevel, string code, byte[] message, int offset, int length, string module, string subModule);


        void Log(int logLevel, string code, string format, string[] args);
        
        void Log(int logLevel, string code, string format, string[] args, string module, string subModule);


        /// <summary>
        /// Exceptions are logged at a verbosity value rather than a log level.
        /// </summary>
        void LogException(int verbosity, string code, System.Exception ex);


    }
}
