namespace EvdeFen.Sql
{
/// <summary>
/// A basic SqlFrameClause is a collection of SqlFrameOption's.
/// </summary>
public sealed class SqlFrameClause
{
    /// <summary>
    /// All three values are fixed at construction, and none of them is checked for null.
    /// </summary>
    private readonly WinFrameType _Win_frameType;
    private readonly WinFrameOption _start;
    private readonly WinFrameOption _end;
    /// <summary>
    /// Create a new SqlFrameClause with <c>SqlFrameOption</c>s
    /// </summary>
    /// <param name="winFrameType">The type of frameclause (ROWS or RANGE)</param>
    /// <param name="start">The start frame option</param>
    /// <param name="end">The end frame option</param>
    public SqlFrameClause(WinFrameType winFrameType, WinFrameOption start, WinFrameOption end)
    {
        this._Win_frameType = winFrameType;
        this._start = start;
        this._end = end;
    }

    /// <summary>
    /// Returns the start frame option.
    /// </summary>
    /// <returns>the start frame option.</returns>
    public WinFrameOption GetStartOption()
    {
        return _start;
    }

    /// <summary>
    /// Returns the end frame option.
    /// </summary>
    /// <returns>the end frame option.</returns>
    public WinFrameOption GetEndOption()
    {
        return _end;
    }

    /// <summary>
    /// Returns the type of framle clause for this clause.
    /// </summary>
    /// <returns>The type of frame clause for this clause.</returns>
    public WinFrameType GetType()
    {
        // This method hides object.GetType(). Through an SqlFrameClause reference it returns the
        // frame type. Through an object reference it returns the runtime Type.
        return _Win_frameType;
    }

}
}
