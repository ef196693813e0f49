/*
 * Counts outcomes of items handled in sequence. Success and Fail both advance one shared position,
 * and Fail first records that position, so Successful is always Processed minus Failed.
 */
namespace WebReports.Rest
{
    using System.Linq;

    using System.Collections.Generic;
    using System.Web;
    using Newtonsoft.Json;

    public class BulkCounter
    {
        private List<int> failIndexes = new List<int>();

        private int current = 0;
        public int TotalObjects { get; set; }

        public void Success()
        {
            current++;
        }

        public void Fail()
        {
            // The recorded index is the zero-based position before advancing; for example Success,
            // Fail, Fail yields FailIndexes [1, 2].
            failIndexes.Add(current);
            current++;
        }

        public int Processed
        {
            get { return current; }
        }
        
        public int Successful
        {
            get { return current - failIndexes.Count; }
        }
        
        public int Failed
        {
            get { return failIndexes.Count; }
        }

        public int[] FailIndexes
        {
            get { return failIndexes.ToArray(); }
        }
    }
}
