/*
 * Request and row types for the paged notification list. NotificationInput names the event, page,
 * page size and search text, and each Notifications row carries an Index through
 * IIndexedItemsSource.
 */
using PagingList;

namespace ConclaveApp.Models
{
    public class NotificationInput
    {
        public long EventId { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        /// <summary>
        /// Search text; empty lists all.
        /// </summary>
        public string Title { get; set; }
    }

    public class Notifications : IIndexedItemsSource
    {
        public string Title { get; set; }
        public string Notification { get; set; }
        public string SendTime { get; set; }
        public int Index { get; set; }
    }
}
