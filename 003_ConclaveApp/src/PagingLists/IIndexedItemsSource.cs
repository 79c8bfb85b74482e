/*
 * A separate type from the same-named Helpers interface, also requiring a settable Index.
 */
using System;

namespace ConclaveApp.PagingLists
{
    public interface IIndexedItemsSource
    {
        int Index { get; set; }
    }
}
