/*
 * Job lifecycle observer keyed by IHolder: scheduled, started and idle, then processed, completed
 * or failed per IEntry, with failures carrying the Exception.
 */
using System;
namespace SqlFunctions
{
    internal interface IStateObserver
    {
        void ScheduleJob(IHolder job);
        void OnJobStarted(IHolder job);
        void OnJobIdle(IHolder job);
        void OnJobProcessed(IHolder job, IEntry entry);
        void OnJobCompleted(IHolder job, IEntry entry);
        void OnJobFailed(IHolder job, IEntry entry, Exception error);
    }
}
