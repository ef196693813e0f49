/*
 * Writes a function's collection-valued result in JSON, reusing JsonFeedWriter's feed layout.
 * InitializeQuery rebuilds propertyMap from the brp.bvn column list, and the feed title becomes
 * Collection(x.HOutput). If there are no columns and no entries have been written, WriteStart sets
 * status 204 and writes no body. ApplyStatusCode then reports 400 or 200.
 */
namespace SqlFunctions {
    using System;

    internal sealed class CollectionResponseWriter : JsonFeedWriter {
        public override void InitializeQuery(RequestContext context) {
            base.InitializeQuery(context);
            // Cleared so that the feed wrapper and footer are written, not the single-entry object
            // form.
            IsSingleEntry = false;
            FeedTitle = "Collection(" + this.x + "." + this.H + "Output)";

            if (brp != null && brp.bvn != null) {
                // Only the declared output columns remain, in their list order.
                propertyMap.Clear();

                for (int index = 0; index < brp.bvn.T(); ++index) {
                    QueryOptions column = (QueryOptions) brp.bvn.S(index);
                    string key = column.Where;
                    string mappedName = column.Tag;

                    if (StringUtil.Xh(mappedName)) {
                        mappedName = column.Where;
                    }

                    string typeName = column.Group;
                    // Each key is the lowercased Where. The mapped name is Tag, or Where when Tag
                    // fails the Xh check, and the type is Group.
                    propertyMap.o(key.ToLower(), new ColumnMapping(mappedName, typeName));
                }
            }
        }

        public override void WriteStart(RequestContext context) {
            // All three conditions must hold: no status written yet, an empty or null column list,
            // and entryCounter still zero.
            if (!statusWritten && brp != null && (brp.bvn == null || brp.bvn.T() == 0) && entryCounter == 0) {
                AttributeItem response = context.r("_response");

                if (response != null) {
                    response.SetAttr("statuscode", "204");
                }

                return;
            }

            base.WriteStart(context);
        }

        protected internal override void ApplyStatusCode(RequestContext context, bool failed) {
            AttributeItem response = context.r("_response");

            if (response != null) {
                if (failed) {
                    response.SetAttr("statuscode", "400");
                } else {
                    response.SetAttr("statuscode", "200");
                }
            }
        }
    }
}
