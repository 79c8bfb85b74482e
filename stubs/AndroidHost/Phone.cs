// The phone: does for the Android head what Android does (creates its [Application], starts its
// MainLauncher activity with the launch extras, runs the main loop, delivers pause/resume, back,
// notification taps and push messages) and plays the user: prints the screen whenever it changes,
// prints every dialog, and performs commands. Program feeds it standard input; tests call it from C#.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using CompoundButton = Android.Widget.CompoundButton;
using Firebase.Messaging;
using Plugin;
using Plugin.FirebasePushNotification;
using Plugin.Permissions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;
using Application = Android.App.Application;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace AndroidHost
{
    public class Phone
    {
        static Application application;
        static Assembly head;
        static FirebaseMessagingService messagingService;
        static Phone current;
        string lastScreen;
        InputView focused;
        bool missing;
        bool waiting;

        /// <summary>
        /// The head assembly, read as Android reads the app's manifest.
        /// </summary>
        public static string HeadAssemblyName { get; set; } = "ConclaveApp.Android";

        /// <summary>
        /// How long Start and Execute wait for the app to settle.
        /// </summary>
        public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(15);

        /// <summary>
        /// Where screens and host messages go (Console.Out when null). Device actions and
        /// notifications are printed by the Android stand-in on Console.Out.
        /// </summary>
        public TextWriter Output { get; set; }

        public bool HasQuit { get; private set; }

        /// <summary>
        /// Raised when the app's last activity finished (back on the first page, a close button).
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Launches the app as from its icon, or as from a tapped notification when extras
        /// (KEY=VALUE) are given, and waits until it settles.
        /// </summary>
        public void Start(params string[] extras)
        {
            if (current == null)
            {
                Platform.LayoutDone += () => current?.PrintIfChanged();
                Activity.AllFinished += (sender, e) => current?.OnClosed();
            }
            current = this;
            HasQuit = false;
            MainLoop.Start();
            MainLoop.Invoke(() =>
            {
                head = head ?? Assembly.Load(HeadAssemblyName);
                if (application == null)
                {
                    var type = head.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
                    application = (Application)Activator.CreateInstance(type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                    application.OnCreate();
                }
                var intent = new Intent(application, Launcher()) { Action = "android.intent.action.MAIN" };
                foreach (var pair in Pairs(string.Join(" ", extras)))
                    intent.PutExtra(pair.Key, pair.Value);
                application.StartActivity(intent);
            });
            WaitIdle();
        }

        /// <summary>
        /// Runs one command and waits until the app settles. False when the command could not be
        /// done (the reason is printed). Touches: tap NAME [ROW], hold NAME [ROW] (NAME may also be
        /// the text or image file the element shows), type NAME TEXT, enter NAME, pick NAME ITEM,
        /// row LIST N, refresh LIST, toolbar TEXT, menu TITLE, tab TITLE, outside (beside a popup),
        /// back, answer BUTTON. Device: push KEY=VALUE... (notification=TITLE body=TEXT make a
        /// notification payload), open [KEY=VALUE...] (tap a notification; none = the last shown),
        /// permission NAME granted|denied (the answer in the system's permission dialog),
        /// network on|off, offer FILE, scan TEXT, location LAT LON CITY, pause, resume, quit (the app
        /// is closed; Start launches it again). Host: screen (print it again), wait TEXT (until the
        /// screen shows it).
        /// </summary>
        public bool Execute(string command)
        {
            if (HasQuit)
                return Fail("the app is closed");
            var words = command.Trim().Split(new[] { ' ' }, 2);
            var verb = words[0].ToLowerInvariant();
            var rest = words.Length > 1 ? words[1].Trim() : "";
            bool done;
            if (verb == "wait")
            {
                done = WaitFor(rest) || Fail("not on screen: " + rest);
            }
            else if (verb == "quit")
            {
                MainLoop.Invoke(Activity.FinishAll);
                WaitIdle();
                HasQuit = true;
                return true;
            }
            else
            {
                // What is not on screen yet (still loading) is waited for, as a person waits.
                var deadline = DateTime.UtcNow + IdleTimeout;
                while (true)
                {
                    missing = false;
                    waiting = DateTime.UtcNow < deadline;
                    try
                    {
                        done = MainLoop.Invoke(() => Run(verb, rest));
                    }
                    catch (Exception e)
                    {
                        lock (MainLoop.Errors)
                            MainLoop.Errors.Add(e);
                        Console.Error.WriteLine("[crash] " + e);
                        done = false;
                    }
                    if (done || !missing || !waiting)
                        break;
                    Thread.Sleep(50);
                    WaitIdle();
                }
                waiting = false;
            }
            WaitIdle();
            MainLoop.Invoke(PrintIfChanged);
            return done;
        }

        /// <summary>
        /// The screen as text (see ScreenReader).
        /// </summary>
        public string Screen()
        {
            return MainLoop.Invoke(ScreenReader.Read);
        }

        public bool WaitIdle(TimeSpan? timeout = null)
        {
            return MainLoop.WaitIdle(timeout ?? IdleTimeout);
        }

        /// <summary>
        /// Waits until the screen contains the text.
        /// </summary>
        public bool WaitFor(string text, TimeSpan? timeout = null)
        {
            return MainLoop.RunUntil(() => ScreenReader.Read().Contains(text), timeout ?? IdleTimeout);
        }

        /// <summary>
        /// Runs a function on the main thread (to read or change the UI) and returns its result.
        /// </summary>
        public T OnMain<T>(Func<T> func)
        {
            return MainLoop.Invoke(func);
        }

        bool Run(string verb, string rest)
        {
            var words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var name = words.FirstOrDefault() ?? "";
            var text = rest.Length > name.Length ? rest.Substring(name.Length).Trim() : "";
            var touches = new[] { "tap", "hold", "type", "enter", "pick", "row", "refresh", "toolbar", "menu", "tab", "outside" };
            if (Platform.Dialogs.Count > 0 && touches.Contains(verb))
                return Fail("a dialog is open: " + Platform.Dialogs.Last());
            switch (verb)
            {
                case "outside":
                    if (!(Platform.ShownPages().LastOrDefault() is PopupPage popup))
                        return Missing("no popup");
                    popup.SendBackgroundClick();
                    return true;
                case "tap":
                    return WithNode(words, Tap, true);
                case "hold":
                    return WithNode(words, Hold, true);
                case "type":
                    return WithNode(new[] { name }, node => Type(node, text));
                case "enter":
                    return WithNode(words, Enter);
                case "pick":
                    return WithNode(new[] { name }, node => Pick(node, text));
                case "row":
                    return WithNode(new[] { name }, node => TapRow(node.Element as ListView, words.Length > 1 ? int.Parse(words[1]) : 0));
                case "refresh":
                    return WithNode(words, Refresh);
                case "toolbar":
                    return Toolbar(rest);
                case "menu":
                    return Menu(rest);
                case "tab":
                    return Tab(rest);
                case "back":
                    Activity.Current?.OnBackPressed();
                    return true;
                case "answer":
                    return Platform.Answer(rest) || Missing("no dialog button " + rest);
                case "push":
                    return Push(Pairs(rest));
                case "open":
                    return Open(Pairs(rest));
                case "pause":
                    Activity.Current?.PerformPause();
                    return true;
                case "resume":
                    Activity.Current?.PerformResume();
                    return true;
                case "screen":
                    lastScreen = null;
                    PrintIfChanged();
                    return true;
                default:
                    return DeviceEvent(verb, words, rest) ?? Fail("unknown command " + verb);
            }
        }

        // Device events fed to the stand-ins of Essentials and the plugins.
        bool? DeviceEvent(string verb, string[] words, string rest)
        {
            switch (verb)
            {
                case "network":
                    Connectivity.SetNetworkAccess(rest == "off" ? NetworkAccess.None : NetworkAccess.Internet);
                    return true;
                case "permission":
                    // The person's answer in the system's permission dialog, which Android hands to
                    // the activity on top.
                    if (words.Length != 2 || (words[1] != "granted" && words[1] != "denied"))
                        return Fail("permission NAME granted|denied");
                    Activity.Current?.OnRequestPermissionsResult(PermissionsImplementation.RequestCode, new[] { words[0] },
                        new[] { words[1] == "granted" ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied });
                    return true;
                case "offer":
                    HostOffer.File = Path.GetFullPath(rest);
                    return true;
                case "location":
                    if (words.Length < 3)
                        return Fail("location LAT LON CITY");
                    Geolocation.SetLocation(double.Parse(words[0], CultureInfo.InvariantCulture), double.Parse(words[1], CultureInfo.InvariantCulture), string.Join(" ", words.Skip(2)));
                    return true;
                case "scan":
                    if (!(ShownLeaf(out _, out _) is ZXingScannerPage scanner))
                        return Missing("no scanner on screen");
                    MainLoop.Context.OperationStarted();
                    scanner.RaiseScanResult(new Result(rest, null, null, BarcodeFormat.QR_CODE)).ContinueWith(t => MainLoop.Context.OperationCompleted());
                    return true;
                default:
                    return null;
            }
        }

        // NAME [ROW]; with byText, when nothing is named NAME, the words (but a trailing ROW) are
        // the text the element shows (a person taps what they see), else all the words are.
        bool WithNode(string[] words, Func<Node, bool> action, bool byText = false)
        {
            if (words.Length == 0)
                return Fail("which element?");
            var row = words.Length > 1 && int.TryParse(words[words.Length - 1], out var r) ? r : -1;
            var textWords = row < 0 ? words : words.Take(words.Length - 1).ToArray();
            var node = textWords.Length == 1 ? ScreenReader.Find(words[0], row) : null;
            if (node == null && byText)
                node = ScreenReader.FindText(string.Join(" ", textWords), row);
            // "Day 2" outside lists: the number belongs to the text.
            if (node == null && byText && row >= 0)
                node = ScreenReader.FindText(string.Join(" ", words));
            return node == null ? Missing("not on screen: " + string.Join(" ", words)) : action(node);
        }

        bool Tap(Node node)
        {
            for (var element = node.Element; element != null && !(element is Page); element = element.Parent)
            {
                switch (element)
                {
                    case Button button:
                        ((IButtonController)button).SendClicked();
                        return true;
                    case ImageButton imageButton:
                        imageButton.SendClicked();
                        return true;
                    case Switch toggle:
                        toggle.IsToggled = !toggle.IsToggled;
                        return true;
                    case CheckBox check:
                        check.IsChecked = !check.IsChecked;
                        return true;
                    case InputView input:
                        Focus(input);
                        return true;
                    case Cell cell when node.List != null:
                        return TapRow(node.List, node.Row);
                }
                if (element is VisualElement visual)
                {
                    if (ScreenReader.Native(visual) is CompoundButton compound)
                        return compound.PerformClick();
                    if (Platform.GetRenderer(visual) is Android.Views.View native && native.Clickable)
                        return native.PerformClick();
                }
                if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is var taps && taps.Count > 0)
                {
                    foreach (var tap in taps)
                        tap.SendTapped(view);
                    return true;
                }
            }
            return Fail("nothing to tap at " + node.Name);
        }

        bool Hold(Node node)
        {
            for (var element = node.Element; element != null && !(element is Page); element = element.Parent)
            {
                if (element is VisualElement visual && Platform.GetRenderer(visual) is Android.Views.View native && native.LongClickable)
                    return native.PerformLongClick();
            }
            return Fail("nothing to hold at " + node.Name);
        }

        void Focus(InputView input)
        {
            if (focused == input)
                return;
            focused?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            focused = input;
            input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        bool Type(Node node, string text)
        {
            if (!(node.Element is InputView input))
                return Fail(node.Name + " takes no text");
            Focus(input);
            input.Text = text;
            return true;
        }

        bool Enter(Node node)
        {
            switch (node.Element)
            {
                case Entry entry:
                    entry.SendCompleted();
                    return true;
                case Editor editor:
                    editor.SendCompleted();
                    return true;
                case SearchBar search:
                    ((ISearchBarController)search).OnSearchButtonPressed();
                    return true;
                default:
                    return Fail(node.Name + " takes no text");
            }
        }

        bool Pick(Node node, string item)
        {
            if (!(node.Element is Picker picker))
                return Fail(node.Name + " is not a picker");
            var index = picker.Items.ToList().FindIndex(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                return Missing("no item " + item + " in " + node.Name);
            picker.SelectedIndex = index;
            return true;
        }

        bool TapRow(ListView list, int row)
        {
            if (list == null || row < 0 || row >= list.TemplatedItems.Count)
                return Missing("no such row " + row);
            ((IListViewController)list).NotifyRowTapped(row, list.TemplatedItems[row]);
            return true;
        }

        bool Refresh(Node node)
        {
            if (!(node.Element is ListView list) || !list.IsPullToRefreshEnabled || !list.RefreshAllowed)
                return Fail(node.Name + " cannot be pulled to refresh");
            list.SetValueFromRenderer(ListView.IsRefreshingProperty, true);
            ((IListViewController)list).SendRefreshing();
            return true;
        }

        Page ShownLeaf(out List<ToolbarItem> toolbar, out TabbedPage tabs)
        {
            var page = Platform.ShownPages().LastOrDefault(p => !(p is PopupPage));
            toolbar = new List<ToolbarItem>();
            tabs = null;
            return page == null ? null : ScreenReader.Leaf(page, out toolbar, out tabs, out _);
        }

        bool Toolbar(string text)
        {
            ShownLeaf(out var toolbar, out _);
            var item = toolbar.FirstOrDefault(t => Same(ScreenReader.ItemText(t), text) || Same(Path.GetFileNameWithoutExtension(ScreenReader.ItemText(t)), text));
            if (item == null)
                return Missing("no toolbar item " + text);
            ((IMenuItemController)item).Activate();
            return true;
        }

        bool Tab(string title)
        {
            ShownLeaf(out _, out var tabs);
            var page = tabs?.Children.FirstOrDefault(c => Same(c.Title, title));
            if (page == null)
                return Missing("no tab " + title);
            tabs.CurrentPage = page;
            return true;
        }

        // The drawer's menu: the row of a list in the flyout whose item (or row text) is the title.
        bool Menu(string title)
        {
            var flyout = Platform.ShownPages().OfType<FlyoutPage>().LastOrDefault();
            if (flyout?.Flyout == null)
                return Missing("no drawer");
            var nodes = ScreenReader.Nodes(flyout.Flyout);
            foreach (var list in nodes.Select(n => n.Element).OfType<ListView>())
            {
                for (var i = 0; i < list.TemplatedItems.Count; i++)
                {
                    var item = list.TemplatedItems[i].BindingContext;
                    var itemTitle = item?.GetType().GetProperty("Title")?.GetValue(item)?.ToString();
                    var rowText = nodes.Where(n => n.List == list && n.Row == i).Select(n => (n.Element as Label)?.Text ?? (n.Element as TextCell)?.Text);
                    if (Same(itemTitle ?? item?.ToString(), title) || rowText.Any(t => Same(t, title)))
                        return TapRow(list, i);
                }
            }
            return Missing("no menu item " + title);
        }

        // A push message as Firebase delivers it: to the head's messaging service, on a worker thread.
        bool Push(Dictionary<string, string> data)
        {
            if (messagingService == null)
            {
                var type = head.GetTypes().FirstOrDefault(t => typeof(FirebaseMessagingService).IsAssignableFrom(t)
                    && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT")));
                if (type == null)
                    return Fail("the app has no messaging service");
                messagingService = (FirebaseMessagingService)Activator.CreateInstance(type, true);
            }
            RemoteMessage.Notification notification = null;
            if (data.Remove("notification", out var title))
            {
                data.Remove("body", out var body);
                notification = new RemoteMessage.Notification(title, body);
            }
            var message = new RemoteMessage(data, notification);
            var service = messagingService;
            MainLoop.Context.OperationStarted();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    service.OnMessageReceived(message);
                }
                catch (Exception e)
                {
                    lock (MainLoop.Errors)
                        MainLoop.Errors.Add(e);
                    Console.Error.WriteLine("[crash] " + e);
                }
                finally
                {
                    MainLoop.Context.OperationCompleted();
                }
            });
            return true;
        }

        // A tapped notification: the launcher activity started with the notification's data.
        bool Open(Dictionary<string, string> extras)
        {
            if (extras.Count == 0)
            {
                var shown = FirebasePushNotificationManager.Shown.LastOrDefault();
                if (shown == null)
                    return Fail("no notification to open");
                extras = new Dictionary<string, string>(shown.Data);
            }
            var intent = new Intent(application, Launcher());
            intent.AddFlags(FirebasePushNotificationManager.NotificationActivityFlags);
            foreach (var pair in extras)
                intent.PutExtra(pair.Key, pair.Value);
            application.StartActivity(intent);
            return true;
        }

        static Type Launcher()
        {
            return head.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        }

        static Dictionary<string, string> Pairs(string text)
        {
            // A word without '=' continues the value before it (values may hold spaces).
            var pairs = new Dictionary<string, string>();
            string key = null;
            foreach (var word in text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var at = word.IndexOf('=');
                if (at > 0)
                {
                    key = word.Substring(0, at);
                    pairs[key] = word.Substring(at + 1);
                }
                else if (key != null)
                {
                    pairs[key] += " " + word;
                }
            }
            return pairs;
        }

        static bool Same(string a, string b)
        {
            return a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        void PrintIfChanged()
        {
            if (HasQuit)
                return;
            var screen = ScreenReader.Read();
            if (screen == lastScreen)
                return;
            lastScreen = screen;
            Say("=== screen\n" + screen.TrimEnd());
        }

        void OnClosed()
        {
            HasQuit = true;
            Say("[host] the app closed");
            Closed?.Invoke(this, EventArgs.Empty);
        }

        // A failure because the target is not there (yet): Execute tries again for a while.
        bool Missing(string message)
        {
            missing = true;
            return waiting ? false : Fail(message);
        }

        bool Fail(string message)
        {
            Say("[host] " + message);
            return false;
        }

        void Say(string text)
        {
            lock (typeof(Phone))
                (Output ?? Console.Out).WriteLine(text);
        }
    }
}
