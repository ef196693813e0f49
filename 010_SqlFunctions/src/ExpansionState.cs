/*
 * Holds an expansion mode and, for single mode only, a limit count of at least 1.
 */
using EvdeFen.Sql;
using System;
using System.Linq;

namespace SqlFunctions
{
    internal partial class ExpansionState
    {
        /// <summary>
        /// Stays -1 unless the mode is Single.
        /// </summary>
        private int limitCount = -1;
        private ExpansionMode mode = ExpansionMode.None;

        public ExpansionState(ExpansionMode expansionMode, int limit)
        {
            if (expansionMode == ExpansionMode.Single)
            {
                // A zero or negative limit becomes 1, so a limit of 0 gives 1 and a limit of 5
                // stays 5.
                limitCount = limit;
                if (limitCount <= 0)
                {
                    limitCount = 1;
                }
            }
            mode = expansionMode;
        }

        public bool IsActive()
        {
            bool ret = (mode != ExpansionMode.None);
            return ret;
        }

        public bool IsSingle()
        {
            bool ret = (mode == ExpansionMode.Single);
            return ret;
        }

        public int GetLimitCount()
        {
            int ret = limitCount;
            return ret;
        }
    }
}
