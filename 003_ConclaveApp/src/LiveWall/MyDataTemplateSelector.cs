using Xamarin.Forms;

namespace ConclaveApp.LiveWall
{
    class MyDataTemplateSelector:DataTemplateSelector
    {
        readonly DataTemplate imageCell;
        readonly DataTemplate textCell;
        readonly DataTemplate imageAndtextCell;

        public MyDataTemplateSelector()
        {
          
            // Retain instance of the DataTemplates
            imageCell = new DataTemplate(typeof(CustomCells.ImageCell));
            textCell = new DataTemplate(typeof(CustomCells.OnlyTextCell));
            imageAndtextCell = new DataTemplate(typeof(CustomCells.ImageAndTextCell));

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
                        return imageAndtextCell;
                    default:
                        return textCell;
                }
            }

            return null;
        }
    }
}
