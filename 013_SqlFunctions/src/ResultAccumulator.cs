/*
 * Merge adds another accumulator's Count and replaces Error only with a non-null one; Result is
 * left unchanged.
 */
using System;

namespace SqlFunctions {
	internal class ResultAccumulator {
    	public FlexibleDateTime Result;
      	public int Count;
      	public Exception Error;
      
    	public ResultAccumulator(){
    		Count = 0;
    	}

    	public void Merge(ResultAccumulator status) {
      		Count += status.Count;
      		if (status.Error != null) {
        		this.Error = status.Error;
        	} 
      	}
    }

}
