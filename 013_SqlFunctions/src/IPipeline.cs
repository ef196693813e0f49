/*
 * Declares a byte pipeline that reads and writes over buffer ranges and has setters for its sink,
 * tag, key name, policy, state, depth, filter, handler and mode flags. GetState pairs with
 * SetState, but GetContext has no setter here.
 */
using nsoftware.Sys.Internal.Public;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security;

namespace SqlFunctions
{
    internal interface IPipeline
    {
        bool IsOpen();

        /// <summary>
        /// ReadPipe returns an int and takes an offset and count into buffer, so callers pass a
        /// range that lies within the array.
        /// </summary>
        int ReadPipe(byte[] buffer, int offset, int count);
      
        void WritePipe(byte[] buffer, int offset, int count);
        
        void WriteBlockPipe(byte[] buffer, int offset, int count, int type);

        object GetState();

        object GetContext();
      
        void SetSink(IBufferSink sink);

        void SetTag(string tag);

        void SetKeyName(string keyName);
      
        void SetAutoFlush(bool autoFlush);
      
        void SetPolicy(Certificate certificate);
      
        void SetState(object state);
      
        void SetDepth(int depth);
      
        void SetFilter(CacheManager cache);
      
        void SetStrictMode(bool strict);
      
        void SetVerbose(bool verbose);
      
        void SetHandler(IFirewallListener listener);
      
        void Reset();
      
        void SetEnabled(bool enabled);
    }
}
