using System;

namespace SqlFunctions{
    /// <summary>
    /// Runs in a second thread and executes the queued events one after the other.
    /// The loop ends when StopRequested is set or when no event arrived for a while.
    /// </summary>
    internal sealed class EventQueueWorker{

        /// <summary>
        /// the event queue
        /// </summary>
        ValueList queue=null;

        /// <summary>
        /// the host used to execute the events
        /// </summary>
        ConfigKeys host=null;

        /// <summary>
        /// Standard constructor for the event loop
        /// </summary>
        public EventQueueWorker(ConfigKeys scp, ValueList l){
            this.host=scp;
            this.queue=l;
        }

        /// <summary>
        /// stop condition, may be used outside as well to stop the thread
        /// </summary>
        public bool StopRequested=false;

        /// <summary>
        /// Set under the queue lock when the loop ends after its idle limit, so a publish made
        /// before the thread has ended starts a new one.
        /// </summary>
        public bool Exiting=false;


        /// <summary>
        /// The event loop
        /// </summary>
        public void Run(){

            int i=0;
            // The counter i counts idle waits in a row and is reset after each event, so 20 idle
            // waits of 100 each end the loop.
            while(!StopRequested && i<20){
                QueuedEvent current=null;

                // When W() is null or flag 55 is off, the worker sleeps for 500 and tries again;
                // those sleeps do not count toward the idle limit.
                if (host.W()!=null && FeatureFlags.o(55)){
                    // wait until an event is available
                    lock(queue){
                        // Events are taken from the head under the queue lock, so they run in
                        // order of publishing.
                        if (queue.T()>0){
                            current=(QueuedEvent)queue.S(0);
                            queue.M(0);
                        }else{
                            i++;
                            QueueUtil.J(queue, 100);
                            if (queue.T()>0){
                                i=0;
                            }else if (i>=20){
                                Exiting=true;
                            }
                        }
                        // QueueUtil.T is called under the lock after each take or wait, matching
                        // the call made when events are added.
                        QueueUtil.T(queue);
                    }
                    if (current==null){
                        continue;
                    }
                    i=0;

                    // execute the event
                    try{
                        IScriptContext r=host.a(null, null, null, current.Handler, 8);

                        r.CallWithTwoOutputs( current.EventName, current.Data==null ? null : new RssItem(current.Data), current.Origin, current.Options==null ? null : new RssItem(current.Options), current.Extra==null ? null : new RssItem(current.Extra) );
                    }catch(Exception e){
                        // No error event is made when the error event name q is empty, or when the
                        // failing event is itself the error event, so a failing error handler
                        // cannot requeue itself without end.
                        if (!(StringUtil.Xh(ConfigKeys.q) || current.EventName.ToLower().Equals(ConfigKeys.q.ToLower()))){
                            AttributeItem err=new AttributeItem();

                            err.PutAttr("message","Exception caused when trying to execute the event " + current.EventName + ".\n" + ExceptionFormatter.T(e));
                            err.PutAttr("script",current.EventName);
                            err.PutAttr("type","error");
                            err.PutAttr("timestamp",ErrorLogger.Timestamp());

                            // The error event is queued directly, because the worker holds no
                            // reference to the dispatcher.
                            QueuedEvent errorEvent=new QueuedEvent(ConfigKeys.q, err, null, null, null);
                            lock(queue){
                                queue.Add(errorEvent);
                                QueueUtil.T(queue);
                            }
                        }
                    }

                }else{
                    try{
                        System.Threading.Thread.Sleep(500);
                    }catch(Exception){
                        // Any failure while sleeping ends the loop, and the dispatcher starts a
                        // new thread on the next publish.
                        return;
                    }
                }
            }
        }
    }
}
