using System;
using System.Threading;

namespace SqlFunctions{
    /// <summary>
    /// top class and object for the asynchronous event management
    /// </summary>
    internal sealed class EventDispatcher{
        /// <summary>
        /// The host executing the events.
        /// </summary>
        public ConfigKeys Host=null;

        /// <summary>
        /// The event loop.
        /// </summary>
        EventQueueWorker worker=null;

        /// <summary>
        /// The queue storing the events waiting for an asynchronous call.
        /// </summary>
        ValueList queue=null;

        /// <summary>
        /// thread in which to execute the asynchronous events.
        /// </summary>
        System.Threading.Thread thread=null;

        /// <summary>
        /// Constructor.
        /// 
        /// @param s The host.
        /// </summary>
        public EventDispatcher(ConfigKeys s){
            // set the host
            this.Host=s;

            // create a new event queue
            this.queue = new ValueList();

            // create the event loop
            this.worker=new EventQueueWorker(s, queue) ;
        }


        /// <summary>
        /// Stops any further asynchronous event handling.
        /// </summary>
        public void Stop(){
            // The flag is set under the queue lock, the lock that the worker's queue operations
            // also take.
            lock(queue){
                // stop the loop
                this.worker.StopRequested=true;
            }
        }


        /// <summary>
        /// Prepare an event for later execution.
        /// 
        /// @param event_name The name of the asynchronous event
        /// @param event_vars The item containing the data
        /// @param event_opstrings The optional options for the event
        /// </summary>
        public void Publish(string event_name,AttributeItem event_vars,IRowHandler event_opstrings){
            PublishWith(event_name,event_vars,event_opstrings,null,null);
        }

        /// <summary>
        /// Prepare an event for later execution.
        /// 
        /// @param event_name The name of the asynchronous event
        /// @param event_vars The item containing the data
        /// @param event_opstrings The optional options for the event
        /// @param event_names The optional names for the event
        /// @param event_types The optional types for the event
        /// </summary>
        public void PublishWith(string event_name,AttributeItem event_vars,IRowHandler event_opstrings,AttributeItem event_names,AttributeItem event_types){

            this.PublishFull(event_name, event_vars, event_opstrings, event_names, event_types, null);
        }

        /// <summary>
        /// Prepare an event for later execution.
        /// 
        /// @param event_name The name of the asynchronous event
        /// @param event_vars The item containing the data
        /// @param event_opstrings The optional options for the event
        /// @param event_names The optional names for the event
        /// @param event_types The optional types for the event
        /// @param event_o The optional type resolver for the event
        /// </summary>
        public void PublishFull(string event_name,AttributeItem event_vars,IRowHandler event_opstrings,AttributeItem event_names, AttributeItem event_types,ITypeResolver event_o){
            // When TextUtil2.v() is false, every publish is dropped without a trace.
            if (!TextUtil2.v()){
                return;
            }
            try{

                // Events with a null or empty name, or with no host, are dropped without a trace.
                if (event_name==null || event_name.Length<1){
                    return;
                }

                if (this.Host==null){
                    return;
                }

                QueuedEvent queued=new QueuedEvent(event_name,event_vars,event_opstrings,event_names,event_types,event_o);
                lock(queue){
                    queue.Add(queued);

                    // A thread is started only when none is alive or the worker has marked itself
                    // as exiting, which restarts the worker after an idle exit; this is checked
                    // under the lock so that two publishers cannot start two threads.
                    if (! (this.thread!=null && thread.IsAlive) || this.worker.Exiting){
                        this.worker.Exiting=false;
                        // start the event loop as a thread
                        this.thread=new System.Threading.Thread(new System.Threading.ThreadStart(this.worker.Run));
                        // A background thread does not keep the process alive.
                        this.thread.IsBackground=true;
                        this.thread.Start();
                    }
                    QueueUtil.T(queue);
                }
            }catch(Exception e){
                // An error is published only when q is set and the failing event is not the error
                // event itself; this guard keeps the recursion into Publish from running without
                // end.
                if (!(StringUtil.Xh(ConfigKeys.q) || event_name.ToLower().Equals(ConfigKeys.q.ToLower()))){
                    AttributeItem err=new AttributeItem();

                    err.PutAttr("message","Exception caused when trying to execute the event " + event_name + ".\n" + ExceptionFormatter.T(e));
                    err.PutAttr("script",event_name);
                    err.PutAttr("type","error");
                    err.PutAttr("timestamp",ErrorLogger.Timestamp());

                    this.Publish(ConfigKeys.q, err, event_opstrings);
                }
            }

        }


    }
}
