/*
 * An attendance entry with an id, a name, a time kept as text and an Index, typed as a PagingList
 * indexed item source.
 */
using PagingList;
using System;

namespace ElraLix.Models
{
    public class MeetingAttendance : IIndexedItemsSource
    {
        public int Id { get; set; }

        public string Name { get; set; }
        public string Time { get; set; }
        public int Index { get; set; }
    }
}
