/*
 * Grid that collapses rows whose children are all hidden and restores them once a child in them is
 * visible again, re-checking on every binding context change. The first pass snapshots the
 * declared row heights into ActualRowDefinitions, and later passes copy heights back from that
 * snapshot. Any exception, such as a child placed in a row with no definition, goes to
 * AppCenterMethods.TrackError.
 */
using ConclaveApp.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers
{
    public class CustomGridForListViewAutoSize : Grid
    {
        public List<RowDefinition> ActualRowDefinitions { get; set; }

        public CustomGridForListViewAutoSize()
        {


            BindingContextChanged += CustomGrid_BindingContextChanged;
        }

        private void CustomGrid_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                // The snapshot is taken once, before any row is zeroed; height changes made to
                // RowDefinitions afterwards are not picked up.
                if (ActualRowDefinitions == null)
                {
                    ActualRowDefinitions = RowDefinitions.Select(x => new RowDefinition { Height = x.Height }).ToList();
                }

                var hiddenRows = new List<int>();
                var visibleRows = new List<int>();

                foreach (var item in Children)
                {
                    var rowOfChild = Grid.GetRow(item);
                    if (item.IsVisible)
                    {
                        // A row is restored only if it is currently collapsed. The lists make sure
                        // each row is handled once per pass, and a row with a visible child is
                        // never collapsed, whatever the order of its children.
                        if (RowDefinitions[rowOfChild].Height.Value == 0 && !visibleRows.Contains(rowOfChild))
                        {

                            RowDefinitions[rowOfChild].Height = ActualRowDefinitions[rowOfChild].Height;
                        }
                        visibleRows.Add(rowOfChild);
                    }
                    else
                    {
                        // A row already kept open by an earlier visible child is left alone here.
                        if (!hiddenRows.Contains(rowOfChild) && !visibleRows.Contains(rowOfChild))
                        {
                            hiddenRows.Add(rowOfChild);
                            RowDefinitions[rowOfChild].Height = 0;
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
    }
}
