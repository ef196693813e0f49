/*
 * Chains two transforms over column metadata. Each one sees the columns left by the previous one,
 * and the last non-null rewrite is written back to the caller's arguments.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class CompositeTransform : ITransformEvents
	{
		private RecordList<ITransformEvents> transforms;

		public CompositeTransform(ITransformEvents first, ITransformEvents second)
		{
			transforms = new RecordList<ITransformEvents>();
			transforms.Add(first);
			transforms.Add(second);
		}

		public void TransformColumns(TransformEventArgs args)
		{
			if (transforms == null)
			{
				return;
			}
			ColumnInfo[] transformedColumns = null;
			TransformEventArgs current = new TransformEventArgs(args.Query, args.Columns);
			using (ItemEnumerator<ITransformEvents> enumerator = transforms.CreateEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ITransformEvents transform = enumerator.Current;
					transform.TransformColumns(current);
					// A transform that leaves TransformedColumns null passes its input columns on
					// unchanged. If no transform rewrites them, args.TransformedColumns ends up
					// null.
					if (current.TransformedColumns != null)
					{
						transformedColumns = current.TransformedColumns;
						current = new TransformEventArgs(args.Query, transformedColumns);
					}
					else
					{
						current = new TransformEventArgs(args.Query, current.Columns);
					}
				}
			}
			args.TransformedColumns = transformedColumns;
		}

		public void TransformRows(TransformEventArgs args)
		{
			if (transforms != null && transforms.CountItems() > 0)
			{
				transforms.GetAt(0).TransformRows(args);
			}
		}
	}
}
