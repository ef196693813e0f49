/*
 * Constant value with its own display text. SetValue is ignored, so only CacheConverted changes
 * the stored value.
 */
using System;
namespace SqlFunctions
{
internal class LiteralValue: ValueWrapper
{
	public LiteralValue(object value, string inPSDepDat)  : this(value, inPSDepDat, -99) {}

	public LiteralValue(object value, string inPSDepDat, int inProposedType)
		: base(value, inProposedType)
	{
		this.text = inPSDepDat;
	}

	/// <summary>
	/// The copy keeps the proposed type, which ValueWrapper returns from GetScale.
	/// </summary>
	public virtual ColumnDescriptor Clone() { ColumnDescriptor result = new LiteralValue(this.GetValue(), this.text, this.GetScale()); return result; }

	public override void SetValue(object inValue) { }

    public override void CacheConverted(object value) { base.SetValue(value); } // sets actual value

    /// <summary>
    /// A null text falls back to NullValue's text, "&lt;null&gt;".
    /// </summary>
    public override string ToString() { String result = text == null ? NullValue.ToString() : text; return result; }


    private string text;

	/*-----------------------------------------------------
	 * Readonly constants
	 *-----------------------------------------------------*/
	public static LiteralValue One = new LiteralValue(1, "1"), NullValue = new LiteralValue(null, "<null>");
}
}
