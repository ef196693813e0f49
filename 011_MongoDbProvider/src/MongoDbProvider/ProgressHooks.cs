/*
 * Progress callbacks whose default Reset and Report do nothing.
 */
namespace MongoDbProvider
{
    internal class ProgressHooks
    {
        
        public virtual void Reset() {
        }
        
        public virtual void Report(int value) {
        }
    }
}
