/*
 * Presents a CompositeStatement as one result set that can move on to further results. Navigation,
 * metadata and value reads are forwarded to currentResultSet. NextResult advances the statement,
 * runs its next query and swaps in the new result set. Close closes the current result set and
 * then resets the statement. Failures from the wrapped objects are rethrown as LogException.
 */
using System;

namespace SqlFunctions
{
  //
  // Summary:
  //   MultipleResultSet class which supports NEXTPAGE syntax.
  internal class MultipleResultSetWrapper2 : EvdeFen.Sql.IResultSet, 
                      EvdeFen.Sql.IMultipleResultSet
  {
    private CompositeStatement statement;
    /// <summary>
    /// This is the only result set the forwarding methods act on. It is null after a NextResult
    /// that found nothing more; Next, Previous and Absolute then return false, and GetMetadata
    /// returns null.
    /// </summary>
    private EvdeFen.Sql.IResultSet currentResultSet;

    public MultipleResultSetWrapper2(CompositeStatement statement, EvdeFen.Sql.IResultSet resultSet)
	{
	  this.statement = statement;
	  this.currentResultSet = resultSet;
	}

    public bool NextResult()
	{
      EvdeFen.Sql.IResultSet iResultSet;
	  try
	  {
	    // Clearing the current result set first means that an early false return, or an exception,
	    // leaves no stale result set behind for Next or GetValue to read.
	    this.currentResultSet = null;
		if (this.statement.IsCancelled() || !this.statement.Advance())
        {
          return false;
        }
		DataQueryBase query = this.statement.GetParameters2();
        if (query == null)
        {
          throw new LogException("CDataStatement", ErrorFactory.W("No statement to execute.", new object[0]));
        }
        // Runs the query held by the statement. A null result ends the sequence with false and
        // leaves currentResultSet null.
        iResultSet = query.ExecuteQuery2(((DataQueryBase)this.statement).GetParameters2());
		if (iResultSet == null)
	    {
          return false;
	    }
        currentResultSet = iResultSet;
        return true; 
	  }
      catch (System.Exception e)
      {
        // Any failure here, including the "No statement to execute." LogException thrown above, is
        // rethrown as a new LogException built only from the formatted message. Unlike the other
        // methods, no inner exception is passed.
        throw new LogException("MultipleResultSet", ExceptionFormatter.T(e));
      }
	}

    public bool IsSPResult()
    {
      if (null != this.currentResultSet && this.currentResultSet is EvdeFen.Sql.ISPResultSet)
      {
			return true;
      }
      return false;
    }

    public bool Previous()
	{
	  try
	  {
		if (this.currentResultSet != null)
		{
          return this.currentResultSet.Previous();
        }
      } 
      catch (System.Exception ex)
      {
        throw new LogException("MultipleResultSet", ExceptionFormatter.T(ex), ex);
      }
      return false;
	}
    
    public bool Next()
	{
	  try
	  {
		if (this.currentResultSet != null)
		{
          return this.currentResultSet.Next();
        }
      } 
      catch(System.Exception ex)
      {
        throw new LogException("MultipleResultSet", ExceptionFormatter.T(ex), ex);
      }
      return false;
	}
    
    public bool Absolute(int rowIndex)
	{
	  try
	  {
        if (this.currentResultSet != null)
        {
          return this.currentResultSet.Absolute(rowIndex);
        }
      } 
      catch(System.Exception ex)
      {
        throw new LogException("MultipleResultSet", ExceptionFormatter.T(ex), ex);
      }
      return false;
	}
    
    public void Close()
    {
      try
      {
        if (this.currentResultSet != null)
        {
          this.currentResultSet.Close();
        }
        if (this.statement != null)
        {
          // Reset runs only after the current result set closed without throwing. An exception
          // from Close skips the reset.
          this.statement.Reset();
        }
      }
	  catch(System.Exception ex)
	  {
        throw new LogException("MultipleResultSet", ExceptionFormatter.T(ex), ex);
      }
    }
    
    public EvdeFen.Sql.ColumnInfo[] GetMetadata()
	{
	  try
	  {
        if (this.currentResultSet != null)
        {
          return this.currentResultSet.GetMetadata();
        }
      } 
	  catch(System.Exception ex)
	  {
        throw new LogException("MultipleResultSet", ExceptionFormatter.T(ex), ex);
      }
      return null;
	}
    
    public object GetValue(int columnIndex)
	{
	  try
	  {
	    // There is no null check here. With no current result set the call fails, and that failure
	    // is rethrown as a LogException.
	    return this.currentResultSet.GetValue(columnIndex);
	  } 
	  catch(System.Exception ex)
	  {
        throw new LogException("MultipleResultSet", ExceptionFormatter.T(ex), ex);
      }
	}
    
    public object GetValue(int columnIndex, int parameterId)
	{
	  try
	  {
		return this.currentResultSet.GetValue(columnIndex, parameterId);
	  } 
      catch(System.Exception ex)
      {
        throw new LogException("MultipleResultSet", ExceptionFormatter.T(ex), ex);
      }
	}
    
    public int GetColumnCount()
	{
	  if (this.currentResultSet != null)
	  {
        return this.currentResultSet.GetColumnCount();
      }
      // When no result set is current, this reports 0 columns and GetRowsAffected reports -1.
      return 0;
	}
    
    public int GetRowsAffected()
	{
	  if (this.currentResultSet != null)
	  {
        return this.currentResultSet.GetRowsAffected();
      }
      return -1;
	}

    public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher nextPageWatcher)
    {
      // Needs a current result set. No null check or exception wrapping is applied, so a missing
      // result set makes the call throw directly.
      this.currentResultSet.AddNextPageWatcher(nextPageWatcher);
    }

    public EvdeFen.Sql.IResultSet CurrentResultSet()
    {
      return this.currentResultSet;
    }

  }
}
