/*
 * Receives lifecycle notices for a pooled value holder: start, complete and cancel, plus begin,
 * end and error for each work item, with the exception on error.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;
using System;

internal interface IPoolListener
{
    void OnStart(IValueHolder func);

    void OnComplete(IValueHolder func);

    void OnCancel(IValueHolder func);

    void OnBegin(IValueHolder func, WorkItem req);

    void OnEnd(IValueHolder func, WorkItem req);

    void OnError(IValueHolder func, WorkItem req, Exception ex);
}
