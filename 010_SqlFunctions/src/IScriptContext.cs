/*
 * Script execution context. It reads and writes named item values, creates and pushes items,
 * resolves expressions, and invokes operations named by a string or an ITextSource in plain,
 * callback, output and async forms. It also stores untyped context values and builds IValueList
 * streams from an operation and an input.
 */
namespace SqlFunctions
{
    internal interface IScriptContext
    {
        IValueNode GetOutputItem();
        IValueNode GetResultItem();
        IValueNode GetSourceItem();
        int GetItemCount(string name);
        string GetItemText(string name);
        /// <summary>
        /// A name can hold several values; GetItemTextAt and SetItemPair address them by position
        /// index.
        /// </summary>
        string GetItemTextAt(string name, int index);
        void SetItemValue(string name, string value);
        void SetItemPair(string name, string value, int index);
        void Notify(string message);
        IValueNode CreateItem();
        void PushResult();
        void PushTitled(string title, string value);
        string ResolveValue(string expression);
        /// <summary>
        /// The call family grows its parameter list step by step: an input node, then an
        /// IRowHandler for rows, then one or two output nodes.
        /// </summary>
        void CallOperation(string operation);
        void CallWithInput(string operation, IValueNode input);
        void CallWithCallback(string operation, IValueNode input, IRowHandler handler);
        void CallWithOutput(string operation, IValueNode input, IRowHandler handler, IValueNode output);
        void CallWithTwoOutputs(string operation, IValueNode input, IRowHandler handler, IValueNode output, IValueNode secondOutput);
        void CallAndForget(string operation);
        void CallWithArgs(string operation, IValueNode input);
        void CallAsync(string operation, IValueNode input, IRowHandler handler);
        void CallAsyncWithOutput(string operation, IValueNode input, IRowHandler handler, IValueNode output);
        /// <summary>
        /// Takes the widest parameter set, the same five arguments as CallWithTwoOutputs.
        /// </summary>
        void CallAsyncCore(string operation, IValueNode input, IRowHandler handler, IValueNode output, IValueNode secondOutput);
        IValueNode[] GetItems(string operation, IValueNode input);
        IValueNode[] GetItemsWithInput(string operation, IValueNode input, IValueNode output);
        /// <summary>
        /// There are two object getters, GetContextValue and GetContextObject, while
        /// SetContextValue is the only setter.
        /// </summary>
        object GetContextValue(string name);
        /// <summary>
        /// The ITextSource overloads mirror the string versions but stop at one output, with no
        /// CallAndForget, CallWithArgs or async forms.
        /// </summary>
        void CallOperation(ITextSource operation);
        void CallWithInput(ITextSource operation, IValueNode input);
        void CallWithCallback(ITextSource operation, IValueNode input, IRowHandler handler);
        void CallWithOutput(ITextSource operation, IValueNode input, IRowHandler handler, IValueNode output);
        IValueNode[] GetItems(ITextSource operation, IValueNode input);
        IValueNode[] GetItemsWithInput(ITextSource operation, IValueNode input, IValueNode output);
        object GetContextObject(string name);
        void SetContextValue(string name, object value);
        IValueList CreateValueList(ITextSource operation, IValueNode input);
        IValueList CreateValueList(string operation, IValueNode input);
    }
}
