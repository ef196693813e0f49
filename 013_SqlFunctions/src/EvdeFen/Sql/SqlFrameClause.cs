/*
 * Holds a window frame's type plus its start and end bounds, all fixed at construction and exposed
 * through getters.
 */
namespace EvdeFen.Sql
{
	public sealed class SqlFrameClause
	{
		private readonly WinFrameType _Win_frameType;
		private readonly WinFrameOption _start;
		private readonly WinFrameOption _end;

		public SqlFrameClause(WinFrameType winFrameType, WinFrameOption start, WinFrameOption end)
		{
			this._Win_frameType = winFrameType;
			this._start = start;
			this._end = end;
		}

		public WinFrameOption GetStartOption()
		{
			return this._start;
		}

		public WinFrameOption GetEndOption()
		{
			return this._end;
		}

		/// <summary>
		/// Hides object.GetType(); a call through an object-typed reference still returns the
		/// runtime System.Type, not the frame type.
		/// </summary>
		public WinFrameType GetType()
		{
			return this._Win_frameType;
		}
	}
}
