/*
 * Base for expressions that wrap one operand. Resolving passes the operand's value through
 * TransformResult, and aggregate resolution passes it through TransformOutput. SQL text,
 * resolvability and column info come from the operand, which is set through ReplaceOperand; that
 * call also drops the cached operand list.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	abstract class NamedExpression : UnboundExpressionBase {
		
		private IChildNode operand;

		private RecordList<IChildNode> operands;
		
		protected abstract ColumnDescriptor TransformResult(ColumnDescriptor inputValue);
		protected abstract ColumnDescriptor TransformOutput(ColumnDescriptor inputValue);
		
		protected NamedExpression(String operation, INode inner) : base(operation, inner) {
		}
		
		protected INode GetInnerExpression() {
			INode currValue = operand;
			return currValue;
		}
		
		public override void ReplaceOperand(IChildNode first, IChildNode second) {
			operand = second;
			operands = null;
		}
		
		/// <summary>
		/// Builds a one-element list on first call and caches it until ReplaceOperand; returns null
		/// while no operand is set.
		/// </summary>
		public override RecordList<IChildNode> GetOperands() {
			
			if (operands != null) {
				return operands;
			}
			
			if (operand != null) { 
				operands = new RecordList<IChildNode>();
				operands.Add(operand);
			}
			
			return operands;
		}
		
		/// <summary>
		/// Dereferences the operand without a null check, so ReplaceOperand must have run first;
		/// the same holds for GetExpressionText, WriteSql and both resolve methods.
		/// </summary>
		public override bool IsResolvable() {
			
			bool retVal = operand.IsResolvable();
			
			return retVal;
		}
		
		public override String GetExpressionText() {
			string retVal = operand.GetExpressionText();
			
			return retVal;
		}

		public override void WriteSql(IJoinPlan plan) {
			((INode)operand).WriteSql(plan);
		}

		protected override ColumnDescriptor ResolveSelf(IMapper mapper) {
			ColumnDescriptor retVal = TransformResult(((INode)operand).ResolveOrDefault(mapper));
			return retVal;
		}

		public override ColumnDescriptor ResolveAggregate(IMapper mapper) {
			ColumnDescriptor retVal = this.TransformOutput(((INode)operand).ResolveAggregate(mapper));
			return retVal;
		}

		/// <summary>
		/// Without an operand, the column info comes from the expression's own metadata for the
		/// index.
		/// </summary>
		protected override ColumnInfo CreateColumnInfo(int index, int subIndex) {
			ColumnInfo retVal = operand == null ? CreateMetaInfo(index) : operand.GetColumnInfo(index, subIndex);
			return retVal;
		}
		
	}
}
