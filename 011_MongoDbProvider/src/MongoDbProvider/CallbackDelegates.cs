/*
 * Declares callback signatures nested in a partial class. They are item handlers, one of which
 * returns an int result; a load handler that can rewrite a string by reference; a no-argument
 * action; and by-reference updates of an item or an int array.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;
using System.Management;

internal partial class CallbackDelegates
{
    public delegate void MfHandler(CallbackDelegates.Mf item);
    public delegate int NkResultHandler(object sender, CallbackDelegates.Nk item);
    public delegate int LoadHandler(CallbackDelegates.MI source, ref string text, CallbackDelegates.aaz options);
    public delegate void SimpleActionHandler();
    public delegate void KpUpdateHandler(ref CallbackDelegates.kp item);
    public delegate void NkHandler(CallbackDelegates.Nk item);
    public delegate void IntArrayHandler(ref int[] values);
}
