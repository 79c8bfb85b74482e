// What the phone's screen shows, as text: each shown page (main page, modal pages, popups) with its
// title, toolbar and tabs, then its visible labels, entries, buttons and list rows with their
// x:Name, then open dialogs. Also finds shown elements by name for the touch commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using CompoundButton = Android.Widget.CompoundButton;
using TextView = Android.Widget.TextView;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace AndroidHost
{
    /// <summary>
    /// An element on screen; Row is its row in List (-1 outside list rows).
    /// </summary>
    public class Node
    {
        public Element Element;
        public string Name;
        public ListView List;
        public int Row = -1;
    }

    public static class ScreenReader
    {
        static readonly FieldInfo ScopeValues = typeof(NameScope).GetField("_values", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Dictionary<Type, FieldInfo[]> ElementFields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// The screen as text (call on the main thread).
        /// </summary>
        public static string Read()
        {
            var text = new StringBuilder();
            var main = Application.Current?.MainPage;
            foreach (var page in Platform.ShownPages())
            {
                var kind = page is PopupPage ? "popup" : page == main ? "page" : "modal";
                var leaf = Leaf(page, out var toolbar, out var tabs, out var drawer);
                text.AppendLine(kind + ": " + (string.IsNullOrEmpty(leaf.Title) ? "" : leaf.Title + " ") + "(" + leaf.GetType().Name + ")");
                if (toolbar.Count > 0)
                    text.AppendLine("toolbar: " + string.Join(" ", toolbar.Select(t => "[" + ItemText(t) + "]")));
                if (tabs != null)
                    text.AppendLine("tabs: " + string.Join(" ", tabs.Children.Select(c => c == tabs.CurrentPage ? "*" + c.Title + "*" : "[" + c.Title + "]")));
                Write(text, Nodes(leaf));
                if (drawer != null)
                {
                    text.AppendLine("drawer:");
                    Write(text, Nodes(drawer));
                }
            }
            foreach (var dialog in Platform.Dialogs)
                text.AppendLine(dialog.Kind + ": " + dialog);
            return text.ToString();
        }

        /// <summary>
        /// The page whose content is shown inside a page (through drawer, navigation and tabs),
        /// with the toolbar items along the way, the tabbed page and the open drawer.
        /// </summary>
        public static Page Leaf(Page page, out List<ToolbarItem> toolbar, out TabbedPage tabs, out Page drawer)
        {
            toolbar = new List<ToolbarItem>();
            tabs = null;
            drawer = null;
            while (true)
            {
                toolbar.AddRange(page.ToolbarItems);
                Page inner = null;
                if (page is FlyoutPage flyout)
                {
                    if (flyout.IsPresented)
                        drawer = flyout.Flyout;
                    inner = flyout.Detail;
                }
                else if (page is NavigationPage navigation)
                {
                    inner = navigation.CurrentPage;
                }
                else if (page is TabbedPage tabbed)
                {
                    tabs = tabbed;
                    inner = tabbed.CurrentPage;
                }
                if (inner == null)
                    return page;
                page = inner;
            }
        }

        /// <summary>
        /// The visible elements of a page, in tree order, with their names.
        /// </summary>
        public static List<Node> Nodes(Page page)
        {
            var nodes = new List<Node>();
            var names = new Dictionary<object, string>();
            // The title bar first (a page's NavigationPage.TitleView), then the content.
            if (page.Parent is NavigationPage && NavigationPage.GetHasNavigationBar(page) && NavigationPage.GetTitleView(page) is View titleView)
                Walk(titleView, nodes, names, null, -1);
            foreach (var child in page.LogicalChildren)
                Walk(child, nodes, names, null, -1);
            Harvest(page, names);
            foreach (var node in nodes)
                node.Name = names.TryGetValue(node.Element, out var name) ? name : node.Element.StyleId ?? node.Element.AutomationId;
            return nodes;
        }

        /// <summary>
        /// The element called name on the top page (a popup covers the page below), in list row
        /// row when row >= 0. Outside rows first when no row is given.
        /// </summary>
        public static Node Find(string name, int row = -1)
        {
            var page = Platform.ShownPages().LastOrDefault();
            if (page == null)
                return null;
            var leaf = Leaf(page, out _, out _, out var drawer);
            var nodes = Nodes(leaf);
            if (drawer != null)
                nodes.AddRange(Nodes(drawer));
            var matches = nodes.Where(n => n.Name == name && (row < 0 || n.Row == row)).ToList();
            return matches.FirstOrDefault(n => n.Row < 0) ?? matches.FirstOrDefault();
        }

        /// <summary>
        /// The element on the top page that shows the text (a label's, button's or radio's text,
        /// or an image's file name), as a person finds what to tap; row as in Find.
        /// </summary>
        public static Node FindText(string text, int row = -1)
        {
            var page = Platform.ShownPages().LastOrDefault();
            if (page == null)
                return null;
            var leaf = Leaf(page, out _, out _, out var drawer);
            var nodes = Nodes(leaf);
            if (drawer != null)
                nodes.AddRange(Nodes(drawer));
            var matches = nodes.Where(n => (row < 0 || n.Row == row) && string.Equals(ShownText(n.Element)?.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
            return matches.FirstOrDefault(n => n.Row < 0) ?? matches.FirstOrDefault();
        }

        static string ShownText(Element element)
        {
            switch (element)
            {
                case Label label:
                    return LabelText(label);
                case Button button:
                    return button.Text;
                case Image image:
                    return System.IO.Path.GetFileName(SourceText(image.Source));
                case VisualElement visual when Native(visual) is CompoundButton compound:
                    return compound.Text;
                default:
                    return null;
            }
        }

        static void Walk(Element element, List<Node> nodes, Dictionary<object, string> names, ListView list, int row)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            Harvest(element, names);
            nodes.Add(new Node { Element = element, List = list, Row = row });
            if (element is ListView listView)
            {
                foreach (var child in listView.LogicalChildren)
                    Walk(child, nodes, names, list, row);
                // Header and footer views are shown around the rows but are no logical children.
                var controller = (IListViewController)listView;
                if (controller.HeaderElement != null && !listView.LogicalChildren.Contains(controller.HeaderElement))
                    Walk(controller.HeaderElement, nodes, names, list, row);
                var items = listView.TemplatedItems;
                for (var i = 0; i < items.Count; i++)
                    Walk(items[i], nodes, names, listView, i);
                if (controller.FooterElement != null && !listView.LogicalChildren.Contains(controller.FooterElement))
                    Walk(controller.FooterElement, nodes, names, list, row);
                return;
            }
            if (element is ViewCell cell)
            {
                if (cell.View != null)
                    Walk(cell.View, nodes, names, list, row);
                return;
            }
            foreach (var child in element.LogicalChildren.ToList())
                Walk(child, nodes, names, list, row);
        }

        // Names of x:Name in XAML name scopes, and fields of the app's classes holding elements.
        static void Harvest(Element element, Dictionary<object, string> names)
        {
            if (NameScope.GetNameScope(element) is NameScope scope && ScopeValues?.GetValue(scope) is Dictionary<object, string> values)
            {
                foreach (var pair in values)
                {
                    if (!names.ContainsKey(pair.Key))
                        names[pair.Key] = pair.Value;
                }
            }
            foreach (var field in FieldsOf(element.GetType()))
            {
                var value = field.GetValue(element);
                if (value != null && !names.ContainsKey(value))
                    names[value] = field.Name;
            }
        }

        static FieldInfo[] FieldsOf(Type type)
        {
            if (!ElementFields.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t.Assembly != typeof(Element).Assembly; t = t.BaseType)
                {
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => typeof(Element).IsAssignableFrom(f.FieldType) && !f.Name.Contains("<")));
                }
                ElementFields[type] = fields = list.ToArray();
            }
            return fields;
        }

        static void Write(StringBuilder text, List<Node> nodes)
        {
            string rowLine = null;
            Node rowOwner = null;
            foreach (var node in nodes)
            {
                if (rowOwner != null && (node.List != rowOwner.List || node.Row != rowOwner.Row))
                {
                    text.AppendLine(rowLine);
                    rowOwner = null;
                }
                var description = Describe(node);
                if (description == null)
                    continue;
                if (node.Row < 0)
                {
                    text.AppendLine(description);
                }
                else if (rowOwner == null)
                {
                    rowOwner = node;
                    rowLine = "  " + node.Row + ": " + description;
                }
                else
                {
                    rowLine += " | " + description;
                }
            }
            if (rowOwner != null)
                text.AppendLine(rowLine);
        }

        static string Describe(Node node)
        {
            var name = node.Name == null ? "" : " " + node.Name;
            switch (node.Element)
            {
                case Label label:
                    var text = LabelText(label);
                    return string.IsNullOrEmpty(text) && node.Name == null ? null : "label" + name + ": " + Flat(text);
                case Button button:
                    return "button" + name + ": [" + button.Text + "]";
                case ImageButton imageButton:
                    return "imagebutton" + name + ": " + SourceText(imageButton.Source);
                case SearchBar search:
                    return "search" + name + ": \"" + search.Text + "\" (" + search.Placeholder + ")";
                case Entry entry:
                    return "entry" + name + ": \"" + entry.Text + "\" (" + entry.Placeholder + ")";
                case Editor editor:
                    return "editor" + name + ": \"" + Flat(editor.Text) + "\" (" + editor.Placeholder + ")";
                case Switch toggle:
                    return "switch" + name + ": " + (toggle.IsToggled ? "on" : "off");
                case CheckBox check:
                    return "checkbox" + name + ": " + (check.IsChecked ? "on" : "off");
                case Picker picker:
                    return "picker" + name + ": " + (picker.SelectedItem ?? picker.Title) + " [" + string.Join("|", picker.Items) + "]";
                case WebView web:
                    return "webview" + name + ": " + (web.Source is HtmlWebViewSource html ? HtmlText(html.Html) : (web.Source as UrlWebViewSource)?.Url);
                case ActivityIndicator busy:
                    return busy.IsRunning ? "busy" + name : null;
                case ListView list:
                    return "list" + name + ": " + list.TemplatedItems.Count + " rows" + (list.IsRefreshing ? " (refreshing)" : "");
                case TextCell cell:
                    return "cell" + name + ": " + cell.Text + (string.IsNullOrEmpty(cell.Detail) ? "" : " / " + cell.Detail);
                case Image image:
                    return node.Name != null || Tappable(image) ? "image" + name + ": " + SourceText(image.Source) : null;
                case View view:
                    if (Native(view) is CompoundButton compound)
                        return "radio" + name + ": (" + (compound.Checked ? "x" : " ") + ") " + compound.Text;
                    return node.Name != null && Tappable(view) ? "view" + name + " (" + view.GetType().Name + ")" : null;
                default:
                    return null;
            }
        }

        public static bool Tappable(View view)
        {
            return view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
                || Platform.GetRenderer(view) is Android.Views.View native && native.Clickable;
        }

        /// <summary>
        /// The native control of the element's renderer (its Control), or null.
        /// </summary>
        public static Android.Views.View Native(VisualElement element)
        {
            var renderer = Platform.GetRenderer(element);
            return renderer?.GetType().GetProperty("Control")?.GetValue(renderer) as Android.Views.View;
        }

        static string LabelText(Label label)
        {
            if (Native(label) is TextView textView)
                return textView.Text;
            return label.Text ?? (label.FormattedText == null ? "" : string.Concat(label.FormattedText.Spans.Select(s => s.Text)));
        }

        public static string ItemText(MenuItem item)
        {
            return string.IsNullOrEmpty(item.Text) ? SourceText(item.IconImageSource) : item.Text;
        }

        static string SourceText(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case null:
                    return "";
                default:
                    return source.GetType().Name;
            }
        }

        // The text an HTML page shows, its first 200 characters.
        static string HtmlText(string html)
        {
            var text = Flat(Android.Text.Html.FromHtml(html).ToString());
            return text.Length > 200 ? text.Substring(0, 200) + "…" : text;
        }

        static string Flat(string text)
        {
            return (text ?? "").Replace("\r\n", "\n").Replace("\n", " / ");
        }
    }
}
