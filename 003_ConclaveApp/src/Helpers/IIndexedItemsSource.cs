/*
 * Marks an item as having a settable integer Index.
 */
using System;

namespace ConclaveApp.Helpers
{
    public interface IIndexedItemsSource
    {
        int Index { get; set; }
    }
}
