/*
 * One message entry for a paged list, carrying the settable Index that IIndexedItemsSource
 * requires.
 */
using PagingList;

namespace ConclaveApp.B2B.Models
{
    public class SMSEmailList : IIndexedItemsSource
    {
        public string Subject { get; set; }
        /// <summary>
        /// True only when Subject is non-empty; the empty setter ignores assignments.
        /// </summary>
        public bool IsSubject
        {
            get
            {
                if (!string.IsNullOrEmpty(Subject))
                {
                    return true;
                }
                return false;
            }
            set { }
        }
        public string Description { get; set; }
        public string PostedBy { get; set; }
        public string PostedOn { get; set; }
        public int Index { get; set; }
    }
}
