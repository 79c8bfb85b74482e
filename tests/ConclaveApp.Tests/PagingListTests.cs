/*
 * Checks that an IndexedListView asks its item source for one page after another as the last rows
 * appear, and stops once the source returns null. The view is built and driven on the main loop.
 * Each requested page number is recorded, and every templated cell is made to appear so that the
 * next load starts.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using PagingList;
using Xamarin.Forms;
using Xunit;

namespace ConclaveApp.Tests
{
    public class PagingListTests : AppTest
    {
        public PagingListTests(AppFixture fixture) : base(fixture)
        {
        }

        class Row : IIndexedItemsSource
        {
            public int Index { get; set; }
        }

        [Fact]
        public void AsksForTheNextPageWhenTheLastRowAppearsAndStopsAtNull()
        {
            Launch();
            var asked = new List<int>();
            var list = MainLoop.Invoke(() => new IndexedListView { ItemTemplate = new DataTemplate(typeof(TextCell)) });
            list.ItemSourceFunc = (page, token) =>
            {
                // The source and the RunUntil checks that read the count may run on different
                // threads, so the list is locked.
                lock (asked)
                    asked.Add(page);
                // Pages 1 and 2 give three rows each and page 3 gives null, so the list should end
                // with six rows after exactly three requests.
                return page <= 2 ? Enumerable.Range(0, 3).Select(i => new Row()).ToList() : null;
            };
            void AppearAll() => MainLoop.Invoke(() =>
            {
                var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                for (var i = 0; i < cells.Count; i++)
                    list.SendCellAppearing(cells[i]);
            });

            MainLoop.Invoke(() => { list.StartLoadingDataAsync(); });
            Assert.True(MainLoop.RunUntil(() => list.IndexedItemsSource.Count == 3, System.TimeSpan.FromSeconds(5)));
            AppearAll();
            Assert.True(MainLoop.RunUntil(() => list.IndexedItemsSource.Count == 6, System.TimeSpan.FromSeconds(5)));
            AppearAll();
            // Waiting for the third request and for IsBusy to clear shows that loading stopped at
            // the null page rather than going on past six rows.
            Assert.True(MainLoop.RunUntil(() => !list.IsBusy && asked.Count == 3, System.TimeSpan.FromSeconds(5)));
            MainLoop.WaitIdle(System.TimeSpan.FromSeconds(5));

            Assert.Equal(new[] { 1, 2, 3 }, asked);
            Assert.Equal(Enumerable.Range(0, 6), MainLoop.Invoke(() => list.IndexedItemsSource.Select(x => x.Index).ToList()));
        }
    }
}
