/*
 * Handles the Distinct option. IsApplicable walks the statement with a SubqueryDetector, and only
 * statements for which HasDistinct reports true are processed. Apply builds a two-stage processor
 * chain and invokes its outer stage.
 */
namespace SqlFunctions
{
    internal sealed class DistinctRule:NormalizationRule {
        private System.Collections.Generic.IList<System.Exception> errors;

        public DistinctRule(EvdeFen.Sql.IDataMetadata metadata,System.Collections.Generic.IList<System.Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.Distinct,metadata) {
            this.errors=errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement) {
            // BOX is built first with no inner processor and then passed as the first argument of
            // the WildcardExpander. The expander, built with true as its last argument, is the
            // stage whose l is called.
            StatementProcessorBase processor=new BOX(null,errors);
            processor=new WildcardExpander(processor,errors,true);
            processor.l((EvdeFen.Sql.SqlQueryStatement)statement,Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement) {
            SubqueryDetector detector=new SubqueryDetector();
            try {
                // An exception from the visit is recorded, not thrown. HasDistinct is then read
                // from whatever state the detector reached before the failure.
                statement.Accept(detector);
            }
            catch(System.Exception ex) {
                errors.Add(ex);
            }
            return detector.HasDistinct();
        }
    }
}
