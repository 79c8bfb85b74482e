/*
 * Chooses a Xamarin.Forms cell template for each post by its post type, so image, text and mixed
 * posts are laid out differently; the three templates are built once and the same instances are
 * returned on every call.
 */
using Xamarin.Forms;

namespace ConclaveApp.LiveWall
{
    class MyDataTemplateSelector:DataTemplateSelector
    {
        readonly DataTemplate imageCell;
        readonly DataTemplate textCell;
        readonly DataTemplate imageAndTextCell;

        public MyDataTemplateSelector()
        {
          
            // Retain instance of the DataTemplates
            imageCell = new DataTemplate(typeof(CustomCells.ImageCell));
            textCell = new DataTemplate(typeof(CustomCells.OnlyTextCell));
            imageAndTextCell = new DataTemplate(typeof(CustomCells.ImageAndTextCell));

        }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var post = item as Model.PostDataModel;
            if (post != null)
            {
                switch (post.Post_Type)
                {
                    case Model.PostDataModel.PostType.Image:
                        return imageCell;
                    case Model.PostDataModel.PostType.ImageAndText:
                        return imageAndTextCell;
                    // Any post type other than Image or ImageAndText falls back to the text-only
                    // cell.
                    default:
                        return textCell;
                }
            }

            // Null items and items that aren't posts get no template.
            return null;
        }
    }
}
