// Stand-in for the phone's screen and touch: after each command it lets the UI thread settle and prints what a user
// would see (the page, its tabs, the visible elements in order, the open dialog, what the device was asked to do);
// the commands (tap, type, search, toggle, select, swipe, scroll, tab, back, answer, notify, action, sleep, resume,
// recreate, wait, quit) act on the Xamarin.Forms stand-in's elements through the same entry points a touch would use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using DIPS.Xamarin.UI.Controls.Modality;
using DIPS.Xamarin.UI.Controls.Sheet;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Phone
{
    /// <summary>
    /// Turns the text input into a phone session. Run reads one command per line, Do finds the
    /// target among the items Visible collected from the current page, Settle drains the UI queue,
    /// and Print writes the screen again. The static names dictionary is shared by Visible, Print
    /// and Find, so a name lookup only sees the names noted by the most recent walk.
    /// </summary>
    public static class Screen
    {
        /// <summary>Set by the host: the activity's lifecycle (and its recreation) and its back button.</summary>
        public static Action Sleep, Resume, Back, Recreate;

        /// <summary>
        /// Set at the start of Run; every screen line and every app error goes to this writer, so
        /// the other methods need Run to have set it first.
        /// </summary>
        static TextWriter output;

        // One visible thing on the screen: the element, its indent and the line printed for it.
        class Item
        {
            public Element Element;
            /// <summary>
            /// The indent used by PrintItems: 2 * Depth + 2 spaces, so depth 1 prints with 4
            /// spaces.
            /// </summary>
            public int Depth;
            public string Line;
            /// <summary>
            /// What Find compares against. It is null for items added without text, such as
            /// switches, check boxes, list lines and row numbers, so those can be found only by
            /// name.
            /// </summary>
            public string Text;
        }

        /// <summary>Runs start (the app's launch), then reads commands until `quit` or the end of input.</summary>
        public static void Run(TextReader input, TextWriter writer, Action start = null)
        {
            // Assigned before start runs because Guard writes the launch's errors to it.
            output = writer;
            string first = null;
            if (start != null)
            {
                // The notifications left from an earlier run are still on the phone: a first `notify` taps one, and
                // that starts the app.
                Phone.LoadNotifications();
                // The first command is read before the app starts. A leading notify can then
                // launch the app from the newest saved notification instead of tapping one. Any
                // other first line stays in first, and the loop below runs it.
                first = input.ReadLine();
                if (first?.Trim() == "notify" && Phone.Notifications.Count > 0)
                {
                    output.WriteLine("> notify (the app starts from the notification)");
                    // Example: three notifications were saved and the input starts with notify.
                    // The third becomes LaunchNotification, and first is cleared so the loop does
                    // not also tap it.
                    Phone.LaunchNotification = Phone.Notifications[Phone.Notifications.Count - 1];
                    first = null;
                }
                // A launch that throws only prints an app error, and the session goes on with
                // whatever page exists.
                Guard(start);
            }
            // Runs the work the launch posted to the UI thread, such as resumed awaits, before the
            // first screen is printed.
            Settle();
            Print();
            string line;
            while ((line = first ?? input.ReadLine()) != null)
            {
                // The read-ahead line is used only once; later turns read from input.
                first = null;
                line = line.Trim();
                // Blank lines and lines starting with # are skipped without an echo or a new
                // screen.
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                output.WriteLine();
                output.WriteLine("> " + line);
                // quit is echoed, then the loop ends without settling or printing again.
                if (line == "quit")
                    break;
                // Each command is guarded, settled and printed in that order. An exception in an
                // app handler therefore shows as a line, and the screen reflects whatever state it
                // left.
                Guard(() => Do(line));
                Settle();
                Print();
            }
            output.Flush();
        }

        /// <summary>
        /// Catches every exception from the action, so neither a command nor the launch can end the
        /// session.
        /// </summary>
        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // Strips reflection and task wrappers to reach the app's own exception. Example:
                // an AggregateException around a TargetInvocationException around an
                // InvalidOperationException prints the InvalidOperationException. The loop stops
                // at a wrapper that has no inner exception.
                while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null)
                    e = e.InnerException;
                // Only the first line of the stack trace is kept. An exception that was never
                // thrown has no stack trace, and then nothing is added in parentheses.
                var frame = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
                output.WriteLine("app error: " + e.GetType().FullName + ": " + e.Message + (frame != null ? " (" + frame + ")" : ""));
            }
        }

        /// <summary>Runs what is posted to the UI thread until it is quiet and no background work is left (at most ~2 s of quiet).</summary>
        static void Settle()
        {
            // Limits the whole settle to 20 s, however much work keeps arriving.
            var start = DateTime.UtcNow;
            var last = DateTime.UtcNow;
            while (DateTime.UtcNow - start < TimeSpan.FromSeconds(20))
            {
                // If RunOne throws inside Guard, the assignment never happens and ran stays true.
                // A failing action therefore counts as work done and resets the quiet timer like
                // any other.
                var ran = true; // stays true when the posted work threw
                // Each try waits up to 50 ms, so the quiet time grows in steps of about 50 ms.
                Guard(() => ran = Phone.RunOne(50));
                if (ran)
                {
                    last = DateTime.UtcNow;
                    continue;
                }
                var quiet = DateTime.UtcNow - last;
                // && binds tighter than ||. The loop stops after 150 ms without posted work when
                // nothing is running in the background, or after 2 s without posted work even if
                // something is. Example: a pool thread still running keeps the loop waiting until
                // 2 s have passed quietly.
                if (quiet > TimeSpan.FromMilliseconds(150) && !BackgroundBusy() || quiet > TimeSpan.FromSeconds(2))
                    break;
            }
        }

        /// <summary>
        /// Busy means any queued pool item, any pool worker in use (maximum minus available
        /// threads), or a loading indicator still shown.
        /// </summary>
        static bool BackgroundBusy()
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var free, out _);
            return ThreadPool.PendingWorkItemCount > 0 || max - free > 0 || Phone.Loading != null;
        }

        // ---- what is on the screen ----

        static Page VisiblePage(out List<string> bars)
        {
            // Tab lines are collected outermost first, in the order Print writes them.
            bars = new List<string>();
            // With no application or no MainPage the result is null, and Print writes "(no page)".
            var main = Xamarin.Forms.Application.Current?.MainPage;
            if (main == null)
                return null;
            var modals = main.Navigation.ModalStack;
            Page page;
            // For a Shell, the page always comes from shell.CurrentPage, even while modals are
            // open. Only the tab lines are left out in that case.
            if (main is Shell shell)
            {
                page = shell.CurrentPage;
                var item = shell.CurrentItem;
                if (modals.Count == 0 && item != null)
                {
                    bars.Add("tabs: " + Tabs(item.Items, item.CurrentItem));
                    // The top tabs line appears only when the current section holds more than one
                    // content.
                    if (item.CurrentItem != null && item.CurrentItem.Items.Count > 1)
                        bars.Add("top tabs: " + Tabs(item.CurrentItem.Items, item.CurrentItem.CurrentItem));
                }
            }
            else
                page = modals.Count > 0 ? modals[modals.Count - 1] : main;
            // Nested tabbed pages are followed down to the innermost current page, and each level
            // adds its own tabs line.
            while (page is TabbedPage tabbed)
            {
                bars.Add("tabs: " + Tabs(tabbed.Children, tabbed.CurrentPage));
                page = tabbed.CurrentPage;
            }
            return page;
        }

        static string Tabs<T>(IEnumerable<T> tabs, T current) where T : class
        {
            // The current tab is in brackets and tabs are separated by two spaces. Example: tabs
            // A, B, C with B current give "A  [B]  C".
            return string.Join("  ", tabs.Select(t => Equals(t, current) ? "[" + TabTitle(t) + "]" : TabTitle(t)));
        }

        static string TabTitle(object tab)
        {
            // A shell item without a title shows its route.
            if (tab is BaseShellItem s)
                return !string.IsNullOrEmpty(s.Title) ? s.Title : s.Route;
            // Anything that is not a shell item is taken as a Page; this is the case for
            // TabbedPage children.
            return ((Page)tab).Title;
        }

        static List<Item> Visible(Page page)
        {
            var items = new List<Item>();
            // The names are rebuilt for each walk, so fields of a page that is no longer shown do
            // not name anything.
            names.Clear();
            if (page != null)
                Walk(page, 0, items);
            return items;
        }

        static void Print()
        {
            // A line of 60 dashes separates each screen from the command before it.
            output.WriteLine(new string('-', 60));
            var page = VisiblePage(out var bars);
            foreach (var bar in bars)
                output.WriteLine(bar);
            if (page == null)
                output.WriteLine("(no page)");
            else
            {
                // Example: a page titled Settings of type SettingsPage prints "page: Settings
                // (SettingsPage)". An empty title prints only the type.
                output.WriteLine("page: " + (string.IsNullOrEmpty(page.Title) ? "" : page.Title + " ") + "(" + page.GetType().Name + ")");
                PrintItems(Visible(page));
                // The other tabs of a tabbed page sit beside it, a swipe away: shown after it, the current tab's names win.
                if (page.Parent is TabbedPage tabbed)
                    foreach (var other in tabbed.Children.Where(c => c != page))
                    {
                        output.WriteLine("beside: " + other.Title + " (" + other.GetType().Name + ")");
                        // Visible clears the shared names, so they are copied before the sibling
                        // tab is walked. After each sibling they are put back exactly, and the
                        // sibling's names are dropped.
                        var current = new Dictionary<Element, string>(names);
                        PrintItems(Visible(other));
                        names.Clear();
                        foreach (var pair in current)
                            names[pair.Key] = pair.Value;
                    }
            }
            if (Phone.Loading != null)
                output.WriteLine("loading: " + Phone.Loading);
            var dialog = Phone.CurrentDialog;
            if (dialog != null)
            {
                output.WriteLine("dialog: " + dialog.Title);
                if (!string.IsNullOrEmpty(dialog.Message))
                    output.WriteLine("  " + dialog.Message.Replace("\n", "\n  "));
                if (dialog.IsPrompt)
                    output.WriteLine("  prompt: \"" + dialog.Text + "\"" + (string.IsNullOrEmpty(dialog.Placeholder) ? "" : " (" + dialog.Placeholder + ")"));
                // Accept and Cancel are added after the listed buttons, unless they are empty or
                // already listed. Example: an alert with no Buttons, Accept "OK" and Cancel
                // "Cancel" prints "[OK] [Cancel]".
                var buttons = new List<string>(dialog.Buttons);
                foreach (var extra in new[] { dialog.Accept, dialog.Cancel })
                    if (!string.IsNullOrEmpty(extra) && !buttons.Contains(extra))
                        buttons.Add(extra);
                output.WriteLine("  " + string.Join(" ", buttons.Select(b => "[" + b + "]")));
            }
            // TakeLog empties the log, so each device line is printed once, on the screen that
            // follows the command that caused it.
            foreach (var line in Phone.TakeLog())
                output.WriteLine("device: " + line);
        }

        static void PrintItems(List<Item> items)
        {
            foreach (var item in items)
                if (item.Line != null)
                    foreach (var text in item.Line.Split('\n'))
                        output.WriteLine(new string(' ', 2 * item.Depth + 2) + text.TrimEnd('\r'));
        }

        static void Add(List<Item> items, Element element, int depth, string line, string text = null)
        {
            items.Add(new Item { Element = element, Depth = depth, Line = line, Text = text });
        }

        static void Walk(Element e, int depth, List<Item> items)
        {
            // A hidden element is skipped together with everything under it. Names are noted
            // before the switch, so the fields of a page or view are known before its children are
            // printed.
            if (e == null || e is VisualElement v && !v.IsVisible)
                return;
            NoteNames(e);
            // Element types with no case here print nothing, and their children are not walked.
            // ModalityLayout must stay ahead of ContentView, because it derives from ContentView
            // and would otherwise be walked without its sheets.
            switch (e)
            {
                case Label label:
                    // In HTML labels, strong and b tags become asterisks and all other tags are
                    // removed. Example: "<b>Dose</b> taken" prints "*Dose* taken".
                    var text = label.TextType == TextType.Html ? Regex.Replace(Regex.Replace(label.Text ?? "", "</?(strong|b)\\b[^>]*>", "*"), "<[^>]*>", "") : label.Text;
                    // An empty label adds no item, so it can be neither seen nor found.
                    if (!string.IsNullOrEmpty(text))
                        Add(items, e, depth, text, text);
                    break;
                case Button button:
                    var caption = !string.IsNullOrEmpty(button.Text) ? button.Text : Name(button);
                    // A button without text (a marker) shows its colour.
                    var colour = string.IsNullOrEmpty(button.Text) && !button.BackgroundColor.IsDefault ? " " + button.BackgroundColor.ToHex() : "";
                    Add(items, e, depth, "[" + caption + colour + "]", caption);
                    break;
                case ImageButton imageButton:
                    var image = Source(imageButton.Source);
                    // The name is preferred. The image source is shown in parentheses only when
                    // the button has both a name and a source.
                    Add(items, e, depth, "[" + (Name(imageButton) ?? image) + (Name(imageButton) != null && image != null ? " (" + image + ")" : "") + "]", Name(imageButton) ?? image);
                    break;
                case Image picture:
                    Add(items, e, depth, "<image " + Source(picture.Source) + ">", Source(picture.Source));
                    break;
                case SearchBar search:
                    // The placeholder is stored as Text, so search and type can find the bar by
                    // its placeholder whether or not it holds text.
                    Add(items, e, depth, "search " + Name(search) + ": " + Input(search.Text, search.Placeholder), search.Placeholder);
                    break;
                case Entry entry:
                    // The value is quoted, or the placeholder is shown in parentheses when the
                    // entry is empty. As with search bars, the placeholder is the text Find
                    // matches.
                    Add(items, e, depth, "entry " + Name(entry) + ": " + Input(entry.Text, entry.Placeholder), entry.Placeholder);
                    break;
                case Switch toggle:
                    Add(items, e, depth, (toggle.IsToggled ? "[x] switch " : "[ ] switch ") + Name(toggle));
                    break;
                case CheckBox check:
                    // Trim removes the trailing space when the check box has no name.
                    Add(items, e, depth, ((check.IsChecked ? "[x] " : "[ ] ") + Name(check)).Trim());
                    break;
                case ListView list:
                    var cells = list.TemplatedItems;
                    // top is the row whose BindingContext equals ScrolledTo. It is printed only
                    // when above 0, so a list at its first row, or with no match (-1), shows no
                    // scroll note.
                    var top = cells.ToList().FindIndex(c => c.BindingContext != null && c.BindingContext == list.ScrolledTo);
                    Add(items, e, depth, "list " + Name(list) + " (" + cells.Count + " items" + (top > 0 ? ", scrolled to #" + top : "") + ")");
                    // Only a header that is itself an Element is shown; a header given as plain
                    // data prints nothing.
                    Walk(list.Header as Element, depth + 1, items);
                    for (var i = 0; i < cells.Count; i++)
                    {
                        // Only ViewCell rows are printed, and rows with a hidden view are skipped
                        // but keep their numbers. "#3" always means TemplatedItems[3], the index
                        // that select and swipe take.
                        if (cells[i] is ViewCell cell && (cell.View == null || cell.View.IsVisible))
                        {
                            Add(items, cell, depth + 1, "#" + i);
                            Walk(cell.View, depth + 2, items);
                        }
                    }
                    break;
                case CarouselView carousel:
                    var views = carousel.TemplatedItems;
                    // The position is printed 1-based: Position 0 of four items gives "(1 of 4)".
                    // Only the current item is walked.
                    Add(items, e, depth, "carousel " + Name(carousel) + (views.Count == 0 ? " (no items)" : " (" + (carousel.Position + 1) + " of " + views.Count + ")"));
                    if (carousel.Position >= 0 && carousel.Position < views.Count)
                        Walk(views[carousel.Position], depth + 1, items);
                    break;
                case ModalityLayout modality:
                    // The main content keeps the layout's depth. Each open sheet follows under a
                    // "sheet:" line, and that item's element is the layout itself.
                    Walk(modality.Content, depth, items);
                    foreach (var sheet in modality.Behaviors.OfType<SheetBehavior>())
                        if (sheet.IsOpen)
                        {
                            Add(items, e, depth, "sheet:");
                            Walk(sheet.SheetContent, depth + 1, items);
                        }
                    break;
                case ContentPage page:
                    Walk(page.Content, depth, items);
                    break;
                case ScrollView scroll:
                    Walk(scroll.Content, depth, items);
                    break;
                case ContentView content:
                    Walk(content.Content, depth, items);
                    break;
                case Layout<View> layout:
                    var shown = layout.Children.Where(c => c.IsVisible).ToList();
                    // shown is built once, so hidden children do not count. A layout with a single
                    // visible child adds no indent; with two or more, each child is indented one
                    // step.
                    foreach (var child in shown)
                        Walk(child, shown.Count > 1 ? depth + 1 : depth, items);
                    break;
            }
        }

        static string Input(string text, string placeholder)
        {
            // Example: empty text with placeholder Amount gives "(Amount)"; the text 20 gives
            // "\"20\"".
            return string.IsNullOrEmpty(text) ? "(" + placeholder + ")" : "\"" + text + "\"";
        }

        static string Source(ImageSource source)
        {
            if (source == null)
                return null;
            // A file source shows its file name; any other source shows only its type name.
            return source is FileImageSource file ? file.File : source.GetType().Name;
        }

        // Names of elements: x:Name (StyleId), or the field of an own page/view that holds it.
        static readonly Dictionary<Element, string> names = new Dictionary<Element, string>();

        static void NoteNames(Element e)
        {
            // Xamarin.Forms' own types are skipped. For the app's types, each class up to the
            // first Forms base type is searched, and every field holding an Element records that
            // element under the field's name.
            if (e.GetType().Assembly == typeof(Element).Assembly)
                return;
            for (var type = e.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(e) is Element named && !names.ContainsKey(named))
                        names[named] = field.Name;
        }

        static string Name(Element e)
        {
            // x:Name (StyleId) takes precedence over the field names noted during the walk.
            if (!string.IsNullOrEmpty(e.StyleId))
                return e.StyleId;
            return names.TryGetValue(e, out var name) ? name : null;
        }

        // ---- touch ----

        static void Do(string line)
        {
            // The first word is the command and the trimmed remainder is its argument. A command
            // with no argument gets an empty string.
            var parts = line.Split(new[] { ' ' }, 2);
            var word = parts[0];
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            // Only these commands dismiss an open dialog first. Commands such as back, answer,
            // wait and notify leave the dialog open.
            var touches = new[] { "tap", "type", "search", "toggle", "select", "swipe", "scroll", "tab" };
            // While a prompt is open, type sets the prompt's text to the whole remainder, whatever
            // its first words are.
            if (word == "type" && Phone.CurrentDialog is Dialog prompt && prompt.IsPrompt)
            {
                // Typing goes into the open prompt; a button then sends or cancels it.
                prompt.Text = rest;
                return;
            }
            if (Phone.CurrentDialog is Dialog open && touches.Contains(word))
            {
                // A touch outside a dialog cancels it, as on Android; then the touch goes on.
                output.WriteLine("dialog dismissed: " + open.Title);
                // The dialog is answered with its Cancel text, or an empty string when it has
                // none, so the app's await completes. Settle runs the app's reaction, and if that
                // opens another dialog the touch is dropped.
                Phone.Answer(open.Cancel ?? "");
                Settle();
                if (Phone.CurrentDialog != null)
                    return;
            }
            // The items are collected after any dismissal, so the touch acts on the screen as it
            // is now.
            var items = Visible(VisiblePage(out _));
            switch (word)
            {
                case "tap": Tap(items, rest); break;
                case "type": Type(items, rest); break;
                case "search":
                    if (Find(items, rest, x => x is SearchBar) is SearchBar bar)
                        bar.OnSearchButtonPressed();
                    else NotFound(rest);
                    break;
                case "toggle":
                    // A switch or check box is looked up by its own name first, then as the one
                    // nearest an element with that text.
                    var toggled = Find(items, rest, x => x is Switch || x is CheckBox) ?? Near(items, rest);
                    if (toggled is Switch toggle) toggle.IsToggled = !toggle.IsToggled;
                    else if (toggled is CheckBox check) check.IsChecked = !check.IsChecked;
                    else NotFound(rest);
                    break;
                case "select": Select(items, rest); break;
                case "swipe": Swipe(items, rest); break;
                case "scroll": Scroll(items, rest); break;
                case "tab": Tab(rest); break;
                case "back": Hook(Back, "back"); break;
                case "sleep": Hook(Sleep, "sleep"); break;
                case "resume": Hook(Resume, "resume"); break;
                case "recreate": Hook(Recreate, "recreate"); break;
                case "answer":
                    var dialog = Phone.CurrentDialog;
                    if (dialog == null)
                        output.WriteLine("no dialog is open");
                    else if (!dialog.IsPrompt && !dialog.Buttons.Contains(rest) && rest != dialog.Accept && rest != dialog.Cancel)
                        output.WriteLine("the dialog has no button " + rest);
                    else
                        Phone.Answer(rest);
                    break;
                case "notify":
                    if (!Phone.TapNewestNotification()) output.WriteLine("no notification");
                    break;
                case "action": Phone.PickShortcut(rest); break;
                case "wait":
                    // The invariant culture makes "1.5" read as one and a half seconds whatever
                    // the machine's culture.
                    if (!double.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds))
                    {
                        output.WriteLine("wait SECONDS");
                        break;
                    }
                    var end = DateTime.UtcNow.AddSeconds(seconds);
                    // If a posted action throws, Guard catches it and the loop calls RunFor again
                    // for the time left, so the wait still lasts its full span.
                    while (DateTime.UtcNow < end)
                        Guard(() => Phone.RunFor(end - DateTime.UtcNow > TimeSpan.Zero ? end - DateTime.UtcNow : TimeSpan.Zero));
                    break;
                default:
                    output.WriteLine("unknown command: " + word);
                    break;
            }
        }

        static void Hook(Action hook, string name)
        {
            // The host sets these hooks; a hook left null prints a message instead of acting.
            if (hook == null)
                output.WriteLine("the phone cannot " + name + " here");
            else
                hook();
        }

        static void NotFound(string what)
        {
            output.WriteLine("not on the screen: " + what);
        }

        /// <summary>The first visible element that matches: by name, then by its text, then by its text in any case.</summary>
        static Element Find(List<Item> items, string key, Func<Element, bool> fits = null)
        {
            // With no filter, every element fits.
            fits = fits ?? (x => true);
            // The search order is: a name (StyleId or noted field), then an x:Name from the
            // visible elements' name scopes, then exact text, then trimmed text in any case, then
            // a text starting with the key in any case. Example: "sav" finds a button "Save
            // changes" only when nothing earlier matched.
            var found = items.FirstOrDefault(i => fits(i.Element) && Name(i.Element) == key)?.Element;
            foreach (var item in items)
            {
                if (found != null)
                    break;
                var scope = NameScope.GetNameScope(item.Element);
                // The element a name scope returns counts only if it fits and is itself among the
                // visible items.
                if (scope?.FindByName(key) is Element named && fits(named) && items.Any(i => i.Element == named))
                    found = named;
            }
            return found
                ?? items.FirstOrDefault(i => fits(i.Element) && i.Text == key)?.Element
                ?? items.FirstOrDefault(i => fits(i.Element) && string.Equals(i.Text?.Trim(), key, StringComparison.OrdinalIgnoreCase))?.Element
                ?? items.FirstOrDefault(i => fits(i.Element) && i.Text != null && i.Text.StartsWith(key, StringComparison.OrdinalIgnoreCase))?.Element;
        }

        /// <summary>A switch or check box in the same row or layout as the element with this text.</summary>
        static Element Near(List<Item> items, string key)
        {
            // Starting from the element with the text, each ancestor in turn is checked for a
            // visible switch or check box inside it, so the nearest enclosing row or layout wins.
            // Example: a label and a switch in one grid give that switch.
            var found = Find(items, key);
            for (var parent = found?.Parent; parent != null; parent = parent.Parent)
            {
                var inside = items.FirstOrDefault(i => (i.Element is Switch || i.Element is CheckBox) && Within(i.Element, parent));
                if (inside != null)
                    return inside.Element;
            }
            return null;
        }

        static bool Within(Element e, Element ancestor)
        {
            // An element counts as within itself.
            for (; e != null; e = e.Parent)
                if (e == ancestor)
                    return true;
            return false;
        }

        static void Tap(List<Item> items, string key)
        {
            var found = Find(items, key);
            // Buttons, image buttons, check boxes and switches react directly. Anything else
            // passes the tap up its parents to the first view with a tap gesture (its first one)
            // or to the list row that holds it.
            switch (found)
            {
                case null: NotFound(key); return;
                case Button button: button.SendClicked(); return;
                case ImageButton imageButton: imageButton.SendClicked(); return;
                case CheckBox check: check.IsChecked = !check.IsChecked; return;
                case Switch toggle: toggle.IsToggled = !toggle.IsToggled; return;
            }
            for (var e = found; e != null; e = e.Parent)
            {
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return;
                }
                // The cell's row number is looked up in TemplatedItems, so the tap reaches the
                // list as that row.
                if (e is ViewCell cell && cell.Parent is ListView list)
                {
                    TapRow(list, IndexOf(list, cell));
                    return;
                }
            }
            // Reported when neither the element nor any of its parents reacts to a tap.
            output.WriteLine("nothing happens on tapping " + key);
        }

        static int IndexOf(ListView list, Cell cell)
        {
            var cells = list.TemplatedItems;
            for (var i = 0; i < cells.Count; i++)
                if (cells[i] == cell)
                    return i;
            // -1 when the cell is not among the list's templated items.
            return -1;
        }

        static void TapRow(ListView list, int index)
        {
            list.NotifyRowTapped(index);
        }

        static void Type(List<Item> items, string rest)
        {
            // The name may be a placeholder with spaces: try the longest name first.
            var words = rest.Split(' ');
            // Tries the longest possible name first, and whatever follows it becomes the text.
            // Example: "type Dose amount 20" tries "Dose amount 20" with empty text, then "Dose
            // amount" with "20". With a single word, as in "type Notes", the entry is cleared.
            for (var n = words.Length; n >= 1; n--)
            {
                var key = string.Join(" ", words.Take(n));
                var text = string.Join(" ", words.Skip(n));
                var found = Find(items, key, x => x is Entry || x is SearchBar);
                if (found is Entry entry)
                {
                    entry.Text = text;
                    return;
                }
                if (found is SearchBar bar)
                {
                    bar.Text = text;
                    return;
                }
            }
            // When no split matches, only the first word is reported.
            NotFound(words[0]);
        }

        /// <summary>"LIST N": the list by name and a row index as printed.</summary>
        static ListView Row(List<Item> items, string rest, out int index, out string tail)
        {
            // The argument splits into a list name, a row number and a tail; swipe uses the tail
            // as the swipe item's text.
            var parts = rest.Split(new[] { ' ' }, 3);
            index = -1;
            tail = parts.Length > 2 ? parts[2] : "";
            // A missing or non-numeric row number sets index to -1 and gives the usage line.
            if (parts.Length < 2 || !int.TryParse(parts[1], out index))
            {
                output.WriteLine("give a list's name and a row number");
                return null;
            }
            var list = Find(items, parts[0], x => x is ListView) as ListView;
            // An unknown list returns null after the not-found line, as does a row number outside
            // 0 to Count - 1.
            if (list == null)
                NotFound(parts[0]);
            else if (index < 0 || index >= list.TemplatedItems.Count)
            {
                output.WriteLine("no row " + index + " in " + parts[0]);
                return null;
            }
            return list;
        }

        static void Select(List<Item> items, string rest)
        {
            var list = Row(items, rest, out var index, out _);
            if (list != null)
                TapRow(list, index);
        }

        static void Swipe(List<Item> items, string rest)
        {
            var list = Row(items, rest, out var index, out var text);
            if (list == null)
                return;
            var row = (list.TemplatedItems[index] as ViewCell)?.View;
            // The SwipeView is either the row's view itself or the first one among its
            // descendants. Only its right items are searched.
            var swipe = row as SwipeView ?? Descendants(row).OfType<SwipeView>().FirstOrDefault();
            var item = swipe?.RightItems.OfType<SwipeItemView>().FirstOrDefault(s =>
                Descendants(s).Any(d => d is Label l && l.Text == text || d is Button b && b.Text == text) || s.StyleId == text);
            if (item == null)
                NotFound(text + " in row " + index);
            else
                item.OnInvoked();
        }

        static IEnumerable<Element> Descendants(Element e)
        {
            if (e == null)
                yield break;
            yield return e;
            // The element itself is yielded first, then its children in depth-first order. Only
            // layouts, content views and scroll views are followed.
            IEnumerable<Element> children = e switch
            {
                Layout<View> layout => layout.Children,
                ContentView content => new Element[] { content.Content },
                ScrollView scroll => new Element[] { scroll.Content },
                _ => new Element[0],
            };
            foreach (var child in children)
                foreach (var d in Descendants(child))
                    yield return d;
        }

        static void Scroll(List<Item> items, string rest)
        {
            var parts = rest.Split(' ');
            // The name is a single word here, unlike with tap or type, and the second word must be
            // a number.
            if (parts.Length < 2 || !int.TryParse(parts[1], out var n))
            {
                output.WriteLine("scroll NAME N");
                return;
            }
            var found = Find(items, parts[0], x => x is CarouselView || x is ListView);
            // An index outside the items, or a name that matches neither a carousel nor a list, is
            // reported as not found.
            if (found is CarouselView carousel && n >= 0 && n < carousel.TemplatedItems.Count)
                carousel.Position = n;
            else if (found is ListView list && n >= 0 && n < list.TemplatedItems.Count)
                list.ScrollTo(list.TemplatedItems[n].BindingContext, ScrollToPosition.Start, false);
            else
                NotFound(rest);
        }

        static void Tab(string title)
        {
            var main = Xamarin.Forms.Application.Current?.MainPage;
            if (main is Shell shell)
            {
                // A shell element matches by title or by route.
                bool Named(BaseShellItem s) => s.Title == title || s.Route == title;
                // Bottom tabs (shell items) are searched first, then their sections, then the
                // sections' contents. The first match in that order is selected, together with all
                // its parents.
                var item = shell.Items.FirstOrDefault(Named);
                if (item != null)
                {
                    shell.CurrentItem = item;
                    return;
                }
                foreach (var shellItem in shell.Items)
                {
                    var section = shellItem.Items.FirstOrDefault(Named);
                    if (section != null)
                    {
                        shell.CurrentItem = shellItem;
                        shellItem.CurrentItem = section;
                        // A top tab of the same name (the Alnofen tab's own first page) is the one meant.
                        section.CurrentItem = section.Items.FirstOrDefault(Named) ?? section.CurrentItem;
                        return;
                    }
                }
                foreach (var shellItem in shell.Items)
                    foreach (var section in shellItem.Items)
                    {
                        var content = section.Items.FirstOrDefault(Named);
                        if (content != null)
                        {
                            shell.CurrentItem = shellItem;
                            shellItem.CurrentItem = section;
                            section.CurrentItem = content;
                            return;
                        }
                    }
            }
            // Used when the main page is not a Shell, or when nothing in the Shell matched.
            // Starting at the visible page and moving up, the innermost tabbed page with a child
            // of that title has that child selected.
            var page = VisiblePage(out _);
            for (var e = (Element)page; e != null; e = e.Parent)
            {
                if (e is TabbedPage tabbed && tabbed.Children.FirstOrDefault(c => c.Title == title) is Page child)
                {
                    tabbed.CurrentPage = child;
                    return;
                }
            }
            NotFound("tab " + title);
        }
    }
}
