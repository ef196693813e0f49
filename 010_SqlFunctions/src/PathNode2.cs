/*
 * Tree node ColumnWriter uses for one open group: it holds the group path name, the row values
 * written while it is current, and links to its parent and children.
 */
namespace SqlFunctions {
	using System;
    internal sealed class PathNode2
	{
		private string name="";
		private ValueList values=new ValueList();
		private PathNode2 parent=null;
		private bool isSealed=false;
		private GrowList<PathNode2> children=new GrowList<PathNode2>();
		public PathNode2()
		{
		}

		public string GetName()
		{
			string value=this.name;
			return value;
		}

		public void SetName(string value)
		{
			this.name=value;
		}

		public PathNode2 GetParent()
		{
			PathNode2 value=this.parent;
			return value;
		}

		public void SetParent(PathNode2 value)
		{
			this.parent=value;
		}

		public GrowList<PathNode2> GetChildren()
		{
			GrowList<PathNode2> value=this.children;
			return value;
		}

		/// <summary>
		/// A non-root node becomes sealed once a child is added whose name differs from the
		/// previous last child, and stays sealed until SetSealed changes it; CollectRows merges
		/// runs of children only on sealed nodes.
		/// </summary>
		public void AddChild(PathNode2 child)
		{
			if (!(this.parent==null | this.isSealed))
			{
				int j=this.GetChildren().I();
				if (j>0 && !(this.GetChildren().W(j-1)).GetName().Equals(child.GetName()))
				{
					this.SetSealed(true);
				}
			}
			this.children.Add(child);
		}

		public ValueList GetValues()
		{
			ValueList value=this.values;
			return value;
		}

		public void SetSealed(bool value)
		{
			this.isSealed=value;
		}

		public bool IsSealed()
		{
			bool value=this.isSealed;
			return value;
		}

		/// <summary>
		/// Drops the parent and child links only; the values list is kept.
		/// </summary>
		public void Detach()
		{
			this.parent=null;
			this.children.Clear();
		}
	}
}
