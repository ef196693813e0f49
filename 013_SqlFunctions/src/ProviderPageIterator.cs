/*
 * Looks up the target name in the object cache and runs a descriptor against the result to get an
 * operation iterator, then drains that iterator into a list of result rows. Reset must run before
 * GetResults. If the name does not resolve and Reset has not built an iterator before, GetResults
 * returns an empty list.
 */
using System.Xml.Schema;

namespace SqlFunctions
{
    internal sealed class ProviderPageIterator : RequestHandlerBase
    {
        private IEventListener errorListener;
        private OperationIterator iterator;

        public ProviderPageIterator(
            ObjectCache context,
            ISchemaEditor host,
            object target,
            PropertyMap parameters,
            IEventListener listener
        ) : base(context, host, target, parameters)
        {
            errorListener = listener;
        }

        public override void Reset()
        {
            ObjectInfo info = this.Context.ResolveObject((string)this.Target);
            if (info != null)
            {
                PropertyMap resFilter = this.Parameters;
                // A missing parameter map is replaced by an empty one, so ApplyDescriptor still
                // receives a filter.
                if (resFilter == null) resFilter = new PropertyMap();
                this.iterator = this.Context.ApplyDescriptor(this.Host, info, resFilter, this.errorListener);
            }
            if (this.iterator != null)
            {
                this.iterator.SetOverflowPolicy(1);
                this.iterator.SetTimeoutSeconds(-1);
                // State callbacks are wired only when the same listener also implements
                // IDepthTracker.
                if (this.errorListener is IDepthTracker)
                {
                    this.iterator.SetStateListener((IDepthTracker)this.errorListener);
                }
            }
        }
        public override ItemList<ResultRow> GetResults()
        {
            ItemList<ResultRow> jsonRows = new ItemList<ResultRow>();

            if (this.iterator == null) return jsonRows;

            // Each pass moves one item into the list. The loop ends when the iterator reports
            // finished or when WaitForItems(-1) returns false.
            while (!this.iterator.IsFinished() && this.iterator.WaitForItems(-1))
            {
                jsonRows.Add(this.iterator.ReadItem());
            }

            return jsonRows;
        }
    }
}
