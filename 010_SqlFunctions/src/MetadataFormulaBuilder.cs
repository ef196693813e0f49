/*
 * Extends the formula builder with metadata pseudo-functions. Each name is normalized with
 * StringUtil.Normalize and compared case-insensitively against a fixed set. Each match returns a
 * dedicated formula built without arguments, and the call's parameters are never built.
 */
using System;
namespace SqlFunctions {
    using EvdeFen.Sql;
    
    internal sealed class MetadataFormulaBuilder : FormulaBuilder {
        protected internal override IFormula BuildFormulaColumn(SqlFormulaColumn fcol) {
string fname = fcol.GetColumnName();
// Only these comparisons use the normalized name; the fallback below reads the raw column name
// again.
string fn = StringUtil.Normalize(fname);
            if (StringUtil.EqualsIgnoreCase(fn, "MODEFORMULA")) {
                return new ParameterDirectionFormula();
            }
            if (StringUtil.EqualsIgnoreCase(fn, "TABLETYPEFORMULA")) {
                return new TableTypeFormula();
            }
            if (StringUtil.EqualsIgnoreCase(fn, "METADATACOLUMNNUMERICPRECISION")) {
                return new NumericPrecisionFormula();
            }
            if (StringUtil.EqualsIgnoreCase(fn, "METADATACOLUMNNUMERICSCALE")) {
                return new NumericScaleFormula();
            }
            if (StringUtil.EqualsIgnoreCase(fn, "METADATACOLUMNDATETIMEPRECISION")) {
                return new NumericPrecisionDefaultFormula();
            }
            if (StringUtil.EqualsIgnoreCase(fn, "METADATAPROCEDUREPARAMETERNUMERICPRECISION")) {
                return new PrecisionFormula();
            }
            if (StringUtil.EqualsIgnoreCase(fn, "METADATAPROCEDUREPARAMETERNUMERICSCALE")) {
                return new NumericScaleAltFormula();
            }
            if (StringUtil.EqualsIgnoreCase(fn, "METADATAPROCEDUREPARAMETERDATETIMEPRECISION")) {
                return new NumericPrecisionFallbackFormula();
            }
            if (StringUtil.EqualsIgnoreCase(fn, "METADATACHARACTERMAXIMUMLENGTH")) {
                return new CharacterMaxLengthFormula();
            }
            if (StringUtil.EqualsIgnoreCase(fn, "METADATACHARACTERSETNAME")) {
                return new UnicodeTypeNameFormula();
            }
            // Any other name, CASE included, goes through the base builder's function handling
            // with its arguments built.
            return base.BuildFormulaColumn(fcol);
        }
    }
}
