/*
 * Enumerable queue of value nodes, filled by Execute against a script context. Callers wait or
 * wait with a timeout for items, read or peek them, stop normally or with a LogException, and tune
 * queue size, overflow policy and timeout.
 */
using System.Collections.Generic;
using System.Collections;

namespace SqlFunctions
{
    internal interface IValueList : IEnumerable<IValueNode>, IEnumerable
    {
        bool WaitForItems();
        bool TryWaitForItems(int timeout);
        IValueNode ReadItem();
        IValueNode PeekItem();
        void Execute(IScriptContext context);
        void Stop();
        void StopWithError(LogException error);
        /// <summary>
        /// The status is itself an IValueNode rather than a code.
        /// </summary>
        IValueNode GetStatus();
        bool IsFinished();
        int GetQueueSize();
        void SetQueueSize(int size);
        int GetOverflowPolicy();
        void SetOverflowPolicy(int policy);
        int GetTimeout();
        void SetTimeout(int timeout);
    }
}
