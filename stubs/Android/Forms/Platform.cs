// Stand-in for Xamarin.Forms.Platform.Android's Platform: what the Android renderers do for a
// Forms app, done headless on the main loop. Pages appear and disappear as they are shown, dialogs
// are printed and wait for an answer, and after each burst of work a layout pass creates the
// head's exported renderers and realises list rows (reported as appearing, as when scrolled into view).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using global::Android.OS;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Platform
    {
        class Holder
        {
            public IVisualElementRenderer Renderer;
        }

        static readonly ConditionalWeakTable<VisualElement, Holder> Renderers = new ConditionalWeakTable<VisualElement, Holder>();
        static readonly ConditionalWeakTable<ListView, HashSet<Cell>> ShownCells = new ConditionalWeakTable<ListView, HashSet<Cell>>();
        static Dictionary<Type, Type> rendererTypes;
        static readonly HashSet<Page> ShownContainers = new HashSet<Page>();
        static readonly HashSet<Page> HookedContainers = new HashSet<Page>();
        static Application application;
        static Page oldMainPage;

        /// <summary>
        /// Open dialogs (alerts and action sheets), oldest first; the last one is on top.
        /// </summary>
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();

        /// <summary>
        /// Raised on the main thread after each layout pass (the screen is up to date).
        /// </summary>
        public static event Action LayoutDone;

        internal static void Init()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Platform), Page.AlertSignalName, (page, args) =>
            {
                var buttons = new[] { args.Accept, args.Cancel }.Where(b => b != null).ToArray();
                Open(new Dialog("alert", args.Title, args.Message, buttons, answer => args.SetResult(answer != null && answer == args.Accept)));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Platform), Page.ActionSheetSignalName, (page, args) =>
            {
                var buttons = (args.Buttons ?? new string[0]).Concat(new[] { args.Destruction, args.Cancel }).Where(b => !string.IsNullOrEmpty(b)).ToArray();
                Open(new Dialog("action sheet", args.Title, null, buttons, answer => args.SetResult(answer ?? args.Cancel)));
            });
            MainLoop.Idle += LayoutPass;
        }

        /// <summary>
        /// Answers the top dialog with one of its buttons. False when no dialog has that button.
        /// </summary>
        public static bool Answer(string text)
        {
            var dialog = Dialogs.LastOrDefault();
            var button = dialog?.Buttons.FirstOrDefault(b => string.Equals(b.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase));
            if (button == null)
                return false;
            Close(dialog, button);
            return true;
        }

        static void Open(Dialog dialog)
        {
            if (!MainLoop.IsMainThread)
            {
                MainLoop.Post(() => Open(dialog));
                return;
            }
            Dialogs.Add(dialog);
            MainLoop.WaitingForUser++;
            Console.WriteLine("[" + dialog.Kind + "] " + dialog);
        }

        static void Close(Dialog dialog, string answer)
        {
            Dialogs.Remove(dialog);
            MainLoop.WaitingForUser--;
            dialog.Result(answer);
        }

        /// <summary>
        /// The back key: a dialog is cancelled, otherwise the top page handles it. False when
        /// nothing handled it (the activity then finishes).
        /// </summary>
        public static bool SendBackButtonPressed()
        {
            if (Dialogs.Count > 0)
            {
                Close(Dialogs.Last(), null);
                return true;
            }
            var main = application?.MainPage;
            if (main == null)
                return false;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            return (modal ?? main).SendBackButtonPressed();
        }

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            return Renderers.TryGetValue(element, out var holder) ? holder.Renderer : null;
        }

        /// <summary>
        /// The pages on screen, bottom first: the main page, modal pages, then popups.
        /// </summary>
        public static IEnumerable<Page> ShownPages()
        {
            var main = application?.MainPage;
            if (main == null)
                yield break;
            yield return main;
            foreach (var modal in main.Navigation.ModalStack)
                yield return modal;
            foreach (var popup in PopupNavigation.PopupStack)
                yield return popup;
        }

        internal static void Attach(Application app)
        {
            // A new run of the app: the dialogs and popups the last run left went away with it.
            foreach (var dialog in Dialogs.ToList())
            {
                Dialogs.Remove(dialog);
                MainLoop.WaitingForUser--;
            }
            foreach (var popup in PopupNavigation.PopupStack.Reverse())
                popup.Navigation.PopPopupAsync(false);
            application = app;
            app.PageAppearing += (sender, page) =>
            {
                page.IsPlatformEnabled = true;
                if (page is FlyoutPage || page is NavigationPage || page is TabbedPage)
                    ShowContainer(page);
            };
            app.PageDisappearing += (sender, page) =>
            {
                if (ShownContainers.Remove(page) && page is FlyoutPage flyout)
                {
                    ((IPageController)flyout.Flyout)?.SendDisappearing();
                    ((IPageController)flyout.Detail)?.SendDisappearing();
                }
            };
            app.PropertyChanging += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    oldMainPage = app.MainPage;
            };
            app.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    ((IPageController)oldMainPage)?.SendDisappearing();
                    ((IPageController)app.MainPage)?.SendAppearing();
                }
            };
            app.ModalPushing += (sender, e) => ((IPageController)TopPage())?.SendDisappearing();
            app.ModalPushed += (sender, e) => ((IPageController)e.Modal).SendAppearing();
            app.ModalPopped += (sender, e) =>
            {
                ((IPageController)e.Modal).SendDisappearing();
                ((IPageController)TopPage())?.SendAppearing();
            };
        }

        // A shown drawer shows its flyout and detail (navigation and tabbed pages pass appearing
        // on by themselves); when a shown container changes its current page, detail or flyout,
        // the old page disappears and the new one appears.
        static void ShowContainer(Page container)
        {
            if (!ShownContainers.Add(container))
                return;
            if (HookedContainers.Add(container))
            {
                Page old = null;
                container.PropertyChanging += (sender, e) =>
                {
                    if (IsShownPageProperty(e.PropertyName))
                        old = ShownPage(container, e.PropertyName);
                };
                container.PropertyChanged += (sender, e) =>
                {
                    if (IsShownPageProperty(e.PropertyName) && ShownContainers.Contains(container))
                    {
                        ((IPageController)old)?.SendDisappearing();
                        ((IPageController)ShownPage(container, e.PropertyName))?.SendAppearing();
                    }
                };
            }
            if (container is FlyoutPage flyout)
            {
                ((IPageController)flyout.Flyout)?.SendAppearing();
                ((IPageController)flyout.Detail)?.SendAppearing();
            }
        }

        static bool IsShownPageProperty(string name)
        {
            return name == "CurrentPage" || name == nameof(FlyoutPage.Detail) || name == nameof(FlyoutPage.Flyout);
        }

        static Page ShownPage(Page container, string property)
        {
            if (container is FlyoutPage flyout)
                return property == nameof(FlyoutPage.Flyout) ? flyout.Flyout : property == nameof(FlyoutPage.Detail) ? flyout.Detail : null;
            return ((IPageContainer<Page>)container).CurrentPage;
        }

        static Page TopPage()
        {
            var main = application?.MainPage;
            return main?.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        static void LayoutPass()
        {
            foreach (var page in ShownPages().ToList())
                Visit(page, true);
            LayoutDone?.Invoke();
        }

        static void Visit(Element element, bool visible)
        {
            if (element is VisualElement visual)
            {
                visible &= visual.IsVisible;
                CreateRenderer(visual);
            }
            switch (element)
            {
                case NavigationPage navigation:
                    if (navigation.CurrentPage != null)
                        Visit(navigation.CurrentPage, visible);
                    return;
                case TabbedPage tabs:
                    if (tabs.CurrentPage != null)
                        Visit(tabs.CurrentPage, visible);
                    return;
                case ListView list:
                    if (visible)
                        ShowRows(list);
                    foreach (var cell in ShownCells.GetOrCreateValue(list).ToList())
                        Visit(cell, visible);
                    // Header and footer views are shown too, though no logical children.
                    var controller = (IListViewController)list;
                    foreach (var extra in new[] { controller.HeaderElement, controller.FooterElement })
                    {
                        if (extra != null && !list.LogicalChildren.Contains(extra))
                            Visit(extra, visible);
                    }
                    break;
                case ViewCell cell:
                    if (cell.View != null)
                        Visit(cell.View, visible);
                    return;
            }
            // A page's title bar (NavigationPage.TitleView) is shown with it.
            if (element is Page page && page.Parent is NavigationPage && NavigationPage.GetHasNavigationBar(page) && NavigationPage.GetTitleView(page) is View titleView)
                Visit(titleView, visible);
            foreach (var child in element.LogicalChildren.ToList())
                Visit(child, visible);
        }

        static void ShowRows(ListView list)
        {
            var shown = ShownCells.GetOrCreateValue(list);
            var items = list.TemplatedItems;
            // Every row of a visible list is realised in one pass, however many there are, while
            // an Android list view only builds the rows that fit on screen.
            for (var i = 0; i < items.Count; i++)
            {
                var cell = items[i];
                if (shown.Add(cell))
                    ((IListViewController)list).SendCellAppearing(cell);
            }
        }

        static void CreateRenderer(VisualElement element)
        {
            if (Renderers.TryGetValue(element, out _))
                return;
            var holder = new Holder();
            Renderers.Add(element, holder);
            if (rendererTypes == null)
            {
                rendererTypes = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => a.GetCustomAttributes(typeof(ExportRendererAttribute), false).Cast<ExportRendererAttribute>())
                    .GroupBy(a => a.ElementType)
                    .ToDictionary(g => g.Key, g => g.Last().RendererType);
            }
            for (var type = element.GetType(); type != null; type = type.BaseType)
            {
                if (rendererTypes.TryGetValue(type, out var rendererType))
                {
                    // The renderer is built with the activity context and given its element; no
                    // measure or layout of its view follows, as Android would run.
                    holder.Renderer = (IVisualElementRenderer)Activator.CreateInstance(rendererType, Forms.Context);
                    holder.Renderer.SetElement(element);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// A dialog on screen: its kind ("alert", "action sheet"), texts and buttons.
    /// </summary>
    public class Dialog
    {
        internal Dialog(string kind, string title, string message, string[] buttons, Action<string> result)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons;
            Result = result;
        }

        public string Kind { get; }

        public string Title { get; }

        public string Message { get; }

        public string[] Buttons { get; }

        internal Action<string> Result { get; }

        public override string ToString()
        {
            var text = string.Join(": ", new[] { Title, Message }.Where(t => !string.IsNullOrEmpty(t)));
            return (text + " " + string.Join(" ", Buttons.Select(b => "[" + b + "]"))).Trim();
        }
    }
}
