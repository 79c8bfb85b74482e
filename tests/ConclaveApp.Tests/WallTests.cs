/*
 * Drives the social wall and live cast screens with scripted commands, then checks what the
 * screen, the feed's cells and the device log show. Row and CellOf read the post list on the main
 * thread. Row finds a post's index among the ListView's items, and CellOf uses that index to fetch
 * the templated cell. Device captures Console.Out while an action runs, which is where device
 * actions such as opening a browser or playing a sound appear. Some tests change the server's wall
 * state directly, under a lock on it, to set up a post deleted elsewhere or a wall with no live
 * session.
 */
using System;
using System.IO;
using System.Linq;
using AndroidHost;
using ConclaveApp.LiveWall.Model;
using EventServer.Models;
using Xamarin.Forms;
using Xunit;
using Cells = ConclaveApp.LiveWall.CustomCells;
using ServerWall = EventServer.Endpoints.Wall;

namespace ConclaveApp.Tests
{
    public class WallTests : AppTest
    {
        public WallTests(AppFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// These are the credentials of the user who writes new posts here and acts as moderator in
        /// the permission test.
        /// </summary>
        const string Kwame = "kwame@example.com";
        const string KwamePassword = "secret2";

        // Row of the feed's post that matches, and its cell.
        int Row(Func<PostDataModel, bool> match)
        {
            // FindIndex returns -1 when no post matches.
            return Phone.OnMain(() => ((ListView)ScreenReader.Find("PostList").Element).ItemsSource.Cast<PostDataModel>().ToList().FindIndex(p => match(p)));
        }

        Cell CellOf(Func<PostDataModel, bool> match)
        {
            // The row lookup and the cell fetch are two separate main-thread calls, so the list
            // must not change between them.
            var row = Row(match);
            return Phone.OnMain(() => ((ListView)ScreenReader.Find("PostList").Element).TemplatedItems[row]);
        }

        // What the app prints on Console.Out (device actions) while the action runs.
        static string Device(Action action)
        {
            // The old writer is kept so the finally block restores it even if the action throws;
            // otherwise later output would go to a discarded StringWriter.
            var old = Console.Out;
            var device = new StringWriter();
            Console.SetOut(device);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(old);
            }
            return device.ToString();
        }

        [Fact]
        public void FeedShowsEachPostInItsCellAndTheIconOpensTheAttachment()
        {
            LaunchSignedIn();
            Do("menu Social Wall");
            See("Day 1 takeaways");

            // Posts 1, 2 and 4 on the server's wall must land in three different cell templates.
            Assert.IsType<Cells.ImageCell>(CellOf(p => p.WallId == 1));
            Assert.IsType<Cells.ImageAndTextCell>(CellOf(p => p.WallId == 2));
            Assert.IsType<Cells.OnlyTextCell>(CellOf(p => p.WallId == 4));
            // The tap shows up only as a browser line on Console.Out, carrying the server's
            // attachment URL for post 3.
            var device = Device(() => Do("tap AttachmentIcon " + Row(p => p.WallId == 3)));
            Assert.Contains("[device] browser " + Fixture.Server.BaseAddress + "Wall/Attachment/3", device);
        }

        [Fact]
        public void NewPostWithAnImageShowsInTheFeedAndItsWriterEditsAndDeletesIt()
        {
            LaunchSignedIn(Kwame, KwamePassword);
            Do("menu Social Wall", "toolbar New post", "tap PostButton");
            // A post with no title, no text and no image must be refused with this alert.
            See("alert: Please enter a title, a text or an image.");
            Do("answer OK", "type TitleEntry Stand 12 photo", "type TextEditor Visit us at stand 12",
                "offer " + Path.Combine(Fixture.Server.Store.AssetsDir, "logo.png"), "tap PickImageButton", "tap PostButton");
            See("Stand 12 photo");
            // With a title, a text and an image, the new post takes the image-and-text cell.
            Assert.IsType<Cells.ImageAndTextCell>(CellOf(p => p.Title == "Stand 12 photo"));

            // The test waits until the post image has an http source before it opens the editor
            // and renames the post.
            Do("row PostList " + Row(p => p.Title == "Stand 12 photo"), "wait image PostImage: http", "toolbar Edit",
                "type TitleEntry Stand 12, day 2", "tap PostButton");
            See("label TitleLabel: Stand 12, day 2");
            Do("toolbar Delete", "answer Delete");
            See("Day 1 takeaways");
            // "Stand 12" is part of both the first and the edited title, so this checks that
            // neither is left.
            Assert.DoesNotContain("Stand 12", Phone.Screen());
        }

        [Fact]
        public void WallcommentNotificationOpensThePostToLikeAndComment()
        {
            // These arguments open the app as a wallcomment notification would, with a type, a
            // post id and a group id.
            LaunchSignedIn(Kwame, KwamePassword, "Type=wallcomment", "Id=4", "GroupId=4");
            See("Let us talk, we fund warehouses near Kumasi.");

            // The first tap takes the count down to 0, so the like already existed. Of the two
            // toggles, only one may play the button sound.
            var device = Device(() => Do("tap LikeButton", "wait 0 likes", "tap LikeButton", "wait 1 like"));
            Assert.Single(device.Split('\n'), l => l.Contains("[device] play ButtonPress.wav"));
            Do("type CommentEntry Which towns?", "tap SendCommentButton");
            // Row 1 is the new comment, placed after the one that was already there.
            See("1: label: Which towns?");
            Do("row CommentList 1", "answer Edit", "type CommentEntry Which towns near Kumasi?", "tap SendCommentButton");
            See("1: label: Which towns near Kumasi?");
            Do("row CommentList 1", "answer Delete");
            See("Comments (1)");
        }

        [Fact]
        public void OnlyWritersEditAndWritersOrModeratorsDelete()
        {
            // Asha on Kwame's post: no post actions; her own comment only.
            LaunchSignedIn("asha@example.com", "secret1", "Type=wallcomment", "Id=2", "GroupId=3");
            See("Agreed, the blended finance part");
            Assert.DoesNotContain("[Delete]", Phone.Screen());
            // Row 1 is not Asha's comment, so tapping it must open no action sheet.
            Do("row CommentList 1");
            Assert.DoesNotContain("action sheet", Phone.Screen());
            Do("row CommentList 0");
            See("action sheet: Comment [Edit] [Delete] [Cancel]");
            // quit ends this run so that the next LaunchSignedIn starts fresh as another user.
            Do("answer Cancel", "quit");

            // Kwame moderates: deletes others' posts and comments, edits neither.
            LaunchSignedIn(Kwame, KwamePassword, "Type=wallcomment", "Id=1", "GroupId=1");
            See("What a turnout!");
            Assert.Contains("[Delete]", Phone.Screen());
            Assert.DoesNotContain("[Edit]", Phone.Screen());
            Do("menu Social Wall", "wait Energy transition panel");
            Do("row PostList " + Row(p => p.WallId == 2), "wait Agreed", "row CommentList 1");
            See("action sheet: Comment [Delete] [Cancel]");
            Do("answer Cancel");
        }

        [Fact]
        public void APostDeletedElsewhereFailsEachActionWithAnAlert()
        {
            // This is the wall state the server works from, so changes made here reach the app
            // without any request; each change is made under a lock on it.
            var state = ServerWall.For(Fixture.Server.Store);
            WallPost post;
            lock (state)
            {
                post = new WallPost { WallId = state.NextPostId++, Title = "Gone soon", PostedById = 2, PostDate = DateTime.Now };
                state.Posts.Add(post);
            }
            LaunchSignedIn(Kwame, KwamePassword, "Type=wallcomment", "Id=" + post.WallId, "GroupId=0");
            See("Gone soon");
            Do("type CommentEntry Still here?", "tap SendCommentButton");
            See("0: label: Still here?");
            // Removing the post and its comments behind the app's back makes every later action
            // fail against a missing post.
            lock (state)
            {
                state.Posts.Remove(post);
                state.Comments.RemoveAll(c => c.PostId == post.WallId);
            }

            Do("tap LikeButton");
            See("alert: Unable to save your like.");
            Do("answer OK", "type CommentEntry Hello?", "tap SendCommentButton");
            See("alert: Unable to save the comment.");
            Do("answer OK", "row CommentList 0", "answer Delete");
            See("alert: Unable to delete the comment.");
            Do("answer OK", "toolbar Delete", "answer Delete");
            See("alert: Unable to delete the post.");
            Do("answer OK", "toolbar Edit", "tap PostButton");
            See("alert: Unable to save the post.");
            // Going back from the edit page shows the post as unavailable.
            Do("answer OK", "back");
            See("This post is not available.");
        }

        [Fact]
        public void LiveCastBannerShowsTheLiveSessionAndOpensItsPage()
        {
            LaunchSignedIn();
            Do("menu Live Cast");
            See("label BannerMessage: Live now: Energy transition in Africa, Hall B");
            Do("tap BannerMessage");
            // Tapping the banner opens the page of the live session, cast 2.
            See("webview CastWebView: " + Fixture.Server.BaseAddress + "Wall/CastPage?CastId=2");
        }

        [Fact]
        public void CastNotificationOpensItsCastOrTheLiveCastPage()
        {
            LaunchSignedIn("asha@example.com", "secret1", "Type=cast", "Id=1");
            See("webview CastWebView: " + Fixture.Server.BaseAddress + "Wall/CastPage?CastId=1");
            // Id=now leads to the Live Cast banner, and an unknown id such as 99 leads to a
            // message.
            Do("open Type=cast Id=now");
            See("label BannerMessage: Live now");
            Do("open Type=cast Id=99");
            See("label MessageLabel: This cast is not available.");
        }

        [Fact]
        public void NoLiveSessionHidesTheBanner()
        {
            var state = ServerWall.For(Fixture.Server.Store);
            // The casts that were live are remembered so that only those are switched back on.
            var live = state.Casts.Where(c => c.IsLive).ToList();
            lock (state)
                live.ForEach(c => c.IsLive = false);
            try
            {
                LaunchSignedIn();
                Do("menu Live Cast");
                See("label NoSessionLabel: No session is live right now.");
                Assert.DoesNotContain("BannerMessage", Phone.Screen());
            }
            finally
            {
                // The flags are restored even if an assertion fails, because other tests read
                // these casts from the same store.
                lock (state)
                    live.ForEach(c => c.IsLive = true);
            }
        }
    }
}
