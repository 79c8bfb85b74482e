/*
 * Request and row types for the paged photo gallery: event, page and page size in, indexed
 * thumbnail and image paths out.
 */
using PagingList;

namespace ConclaveApp.Models
{
    public class PhotoGaleryInput
    {
        public long EventId { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }

    public class PhotoGalleryItem : IIndexedItemsSource
    {
        public string ThumbImg { get; set; }
        public string ImagePath { get; set; }
        public int Index { get; set; }
    }
}
