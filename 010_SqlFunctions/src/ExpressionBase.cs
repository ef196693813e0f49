/*
 * Base for expression tree nodes, storing the column name, the parent node, lazily cached column
 * info, an optional override value and a list of dependent objects. Evaluation goes through
 * ResolveOrDefault, which returns the override when one is set and otherwise calls the subclass's
 * ResolveValue. The boolean queries such as IsAggregate ask the parent by default and answer false
 * for a node without one. Structural equality compares names, then operand lists item by item.
 */
using System;
namespace SqlFunctions
{
using EvdeFen.Sql;
internal abstract class ExpressionBase : ValueWrapper, INode, IMatchable
{
	private INode parent;
	private string columnName;
	private EvdeFen.Sql.ColumnInfo cachedColumnInfo = null;

	protected ExpressionBase(string withColumnName, INode inParent) : base(null)
	{
		parent = inParent;
		columnName = withColumnName;
	}

	public static bool AreEquivalent(INode inX, INode withObject)
	{
		RecordList<IChildNode> xSelectFields = inX.GetOperands();
		RecordList<IChildNode> oSelectFields = withObject.GetOperands();
		// Two null lists are equal, and a null list never equals a non-null one. Otherwise lengths
		// must match and each pair, in order, must be IsSameAs.
		if (xSelectFields == null ^ oSelectFields == null)
		{
			return false;
		}
		if (xSelectFields == null && oSelectFields == null)
		{
			return true;
		}

		if (xSelectFields.CountItems() != oSelectFields.CountItems())
		{
			return false;
		}

		for (int i = 0; i < xSelectFields.CountItems(); i++)
		{
			IChildNode x = xSelectFields.GetAt(i);
			IChildNode o = oSelectFields.GetAt(i);

			if (!((INode)x).IsSameAs((INode)o))
			{
				return false;
			}
		}
		return true;
	}

	protected EvdeFen.Sql.ColumnInfo CreateMetaInfo(int inDataType)
	{
		// The expression text, or "" when it is null, fills both type-name arguments.
		string typeName = GetExpressionText();
		if (typeName == null)
		{
			typeName = "";
		}
		return new EvdeFen.Sql.MetaInfo(inDataType, "", "", typeName, typeName, GetName(), GetAlias3(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
	}

	public void SetOverride(ColumnDescriptor value)
	{
		retrievalValue = value;
	}

	public ColumnDescriptor GetOverride()
	{
		return retrievalValue;
	}


	protected abstract EvdeFen.Sql.ColumnInfo CreateColumnInfo(int inOrdinal, int inDataType);

	public EvdeFen.Sql.ColumnInfo GetColumnInfo(int inOrdinal, int inDataType)
	{
		// The first call creates and keeps the column info, so its inDataType decides it. Each
		// call returns a fresh copy stamped with the caller's ordinal.
		if (cachedColumnInfo == null)
		{
			cachedColumnInfo = CreateColumnInfo(inOrdinal, inDataType);
		}
		return EvdeFen.Sql.MetaInfo.CreateFrom(inOrdinal, cachedColumnInfo.GetTableName(), cachedColumnInfo.GetTableAlias(), cachedColumnInfo.GetColumnName(), cachedColumnInfo.GetColumnAlias(), cachedColumnInfo);
	}

	public string GetName()
	{
		return columnName;
	}

	public INode GetParent()
	{
		return parent;
	}


	protected abstract ColumnDescriptor ResolveValue(IMapper row);

	public ColumnDescriptor ResolveOrDefault(IMapper row)
	{
		// An override set with SetOverride short-circuits evaluation until SetOverride(null)
		// clears it.
		if (retrievalValue != null)
		{
			return retrievalValue;
		}
		return ResolveValue(row);
	}

	private RecordList<object> parameters = new RecordList<object>();

	public void AddDependent(object parameter)
	{
		parameters.Add(parameter);
	}

	public void RemoveDependent(object parameter)
	{
		parameters.Remove(parameter);
	}

	public bool ContainsDependent(object parameter)
	{
		// Matching is by reference, not Equals; null is never a dependent.
		if (parameter == null)
		{
			return false;
		}
		ItemEnumerator<object> items = parameters.CreateEnumerator();
		try
		{
			while (items.MoveNext())
			{
				object currentParamater = items.Current;
				if (parameter == currentParamater)
				{
					return true;
				}
			}
		}
		finally
		{
			if (items != null)
			{
				((IDisposable)items).Dispose();
			}
		}
		return false;
	}

	public bool ContainsAnyDependent(RecordList<object> parameters)
	{
		// Inside this method, parameters means the argument list, which hides the field; each item
		// is checked against the field through ContainsDependent. The result is false for null or
		// an empty list.
		if (parameters == null)
		{
			return false;
		}
		ItemEnumerator<object> items = parameters.CreateEnumerator();
		try
		{
			while (items.MoveNext())
			{
				object currentParamater = items.Current;
				if (ContainsDependent(currentParamater))
				{
					return true;
				}
			}
		}
		finally
		{
			if (items != null)
			{
				((IDisposable)items).Dispose();
			}
		}
		return false;
	}

	public bool IsSameAs(INode inObject)
	{
		// Names must first pass StringUtil.sx, then operand lists are compared with AreEquivalent.
		if (!StringUtil.sx(GetName(), inObject.GetName()))
		{
			return false;
		}
		return AreEquivalent(this, inObject);
	}


	private ColumnDescriptor retrievalValue = null;

	public abstract void ReplaceOperand(IChildNode inX, IChildNode withObject);

	public abstract RecordList<IChildNode> GetOperands();

	public virtual void SetPosition(int inTableOrdinal)
	{
	}

	public abstract bool IsResolvable();

	public virtual void SetLength(int inParameterOrdinal)
	{
	}

	public virtual string GetAlias3()
	{
		return GetName();
	}

	public virtual bool IsDeterministic()
	{
		// A root node answers false.
		return GetParent() != null && GetParent().IsDeterministic();
	}

	public virtual bool IsBoolean()
	{
		return GetParent() != null && GetParent().IsBoolean();
	}

	public virtual bool IsNumeric()
	{
		return GetParent() != null && GetParent().IsNumeric();
	}

	public virtual bool IsAggregate()
	{
		return GetParent() != null && GetParent().IsAggregate();
	}

	public virtual bool IsCountable()
	{
		return GetParent() != null && GetParent().IsCountable();
	}

	public virtual bool IsOrdered()
	{
		return GetParent() != null && GetParent().IsOrdered();
	}

	public virtual bool IsGrouped()
	{
		return GetParent() != null && GetParent().IsGrouped();
	}

	public abstract void WriteSql(IJoinPlan inPath);

	public abstract ColumnDescriptor ResolveAggregate(IMapper inRow);

	public virtual void Accept(ISqlSourceMap inQuery)
	{
	}

	public abstract INode[] GetChildren();

	public abstract int GetPosition();

	public abstract int GetLength();

	public abstract string GetExpressionText();
}
}
