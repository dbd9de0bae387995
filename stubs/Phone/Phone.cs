// The phone stand-in: starts the site stand-in, points the phone's HTTP proxy at it, launches the
// activity marked MainLauncher and runs the main thread. Each command from standard input acts
// through the app's own elements the way a touch does; after it the page on top is printed.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(AppContext.BaseDirectory, "site.json");
            string home = Path.Combine(AppContext.BaseDirectory, "appdata");
            bool offline = false;
            var intent = new Intent();
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": data = args[++i]; break;
                    case "--home": home = args[++i]; break;
                    case "--offline": offline = true; break;
                    case "--extra":
                        var pair = args[++i].Split('=', 2);
                        intent.PutExtra(pair[0], pair[1]);
                        break;
                    default:
                        Console.Error.WriteLine("usage: Phone [--data FILE] [--home DIR] [--offline] [--extra key=value]...");
                        return 2;
                }
            }
            // The app's own folder: SaveAndLoad keeps its files in the Personal folder, which .NET
            // places at $HOME/Documents and reports only once it exists.
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);

            using var site = new Site(data);
            HttpClient.DefaultProxy = new WebProxy("127.0.0.1", offline ? ClosedPort() : site.Port);

            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            var launcher = typeof(UAEOffersApp.App).Assembly.GetTypes()
                .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(launcher);
            activity.Intent = intent;
            MainThread.Attach();
            MainThread.Post(() =>
            {
                activity.PerformCreate(null);
                activity.PerformStart();
            });

            while (true)
            {
                for (var shown = 0; shown < 10; shown++)
                {
                    MainThread.RunUntilIdle();
                    if (activity.IsFinishing)
                        return 0;
                    if (!Screen.Show())
                        break;
                }
                Console.WriteLine(User.Print(Screen.TopPage));
                string command = null;
                while (!commands.IsCompleted && !commands.TryTake(out command, 0))
                    MainThread.RunOne(50);
                if (command == null || command.Trim() == "quit")
                    return 0;
                Console.WriteLine("> " + command);
                User.Run(activity, command.Trim());
            }
        }

        /// <summary>
        /// A loopback port that nothing listens on. RequestHelper takes a failure whose message holds
        /// "400" for WordPress's bad-request answer, and a refused connection names the port.
        /// </summary>
        public static int ClosedPort()
        {
            while (true)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                if (!port.ToString().Contains("400"))
                    return port;
            }
        }
    }

    /// <summary>What a person sees of the page on top, and what a touch does to it.</summary>
    public static class User
    {
        public static string Print(Page page)
        {
            var lines = new List<string> { "=== " + page.Title };
            lines.AddRange(page.ToolbarItems.Select((item, i) => $"[toolbar {i + 1}] {ToolbarName(item)}"));
            Describe(page, lines);
            lines.Add("===");
            return string.Join(Environment.NewLine, lines);
        }

        static void Describe(Element element, List<string> lines)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label when !string.IsNullOrEmpty(label.Text):
                    lines.Add(label.Text);
                    return;
                case Button button:
                    lines.Add("[button] " + ButtonName(button));
                    return;
                case ListView list:
                    int row = 0, headers = 0;
                    foreach (var (header, item, text) in Rows(list))
                        lines.Add(header ? $"[header {++headers}] {text}" : $"{++row}. {text}");
                    return;
                case WebView web when web.Source is HtmlWebViewSource source:
                    var html = Regex.Replace(source.Html ?? "", "<(head|style|script)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    lines.AddRange(Regex.Matches(html, "<img[^>]*?src=\"([^\"]*)\"(?:[^>]*?style=\"([^\"]*)\")?").Select(m => $"[image] {m.Groups[1].Value} {m.Groups[2].Value}".TrimEnd()));
                    lines.AddRange(Regex.Matches(html, "<a[^>]*href=\"([^\"]*)\"").Select(m => "[link] " + m.Groups[1].Value));
                    var body = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<[^>]*>", " "), "\\s+", " ")).Trim();
                    lines.Add("[web] " + body);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Describe(child, lines);
        }

        /// <summary>
        /// The rows of a list as its cells show them: for a grouped list each group's header, then
        /// its items.
        /// </summary>
        static IEnumerable<(bool Header, object Item, string Text)> Rows(ListView list)
        {
            foreach (var entry in list.ItemsSource ?? new object[0])
            {
                if (!list.IsGroupingEnabled)
                {
                    yield return (false, entry, CellText(Cell(list, list.ItemTemplate, entry)));
                    continue;
                }
                yield return (true, entry, CellText(Cell(list, list.GroupHeaderTemplate, entry)));
                foreach (var item in (System.Collections.IEnumerable)entry)
                    yield return (false, item, CellText(Cell(list, list.ItemTemplate, item)));
            }
        }

        static Cell Cell(ListView list, DataTemplate template, object item)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, list);
            var cell = template == null ? new TextCell { Text = item?.ToString() } : (Cell)template.CreateContent();
            cell.BindingContext = item;
            cell.Parent = list;
            return cell;
        }

        static string CellText(Cell cell)
        {
            var texts = new List<string>();
            if (cell is TextCell textCell)
                texts.Add(textCell.Text);
            else
                Describe(((ViewCell)cell).View, texts);
            return string.Join(" | ", texts.Where(t => !string.IsNullOrEmpty(t)));
        }

        static string ToolbarName(ToolbarItem item) =>
            string.IsNullOrEmpty(item.Text) ? (item.IconImageSource as FileImageSource)?.File : item.Text;

        static string ButtonName(Button button) =>
            string.IsNullOrEmpty(button.Text) ? (button.ImageSource as FileImageSource)?.File : button.Text;

        static IEnumerable<T> Find<T>(Element element) where T : Element
        {
            if (element is T found)
                yield return found;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var inner in Find<T>(child))
                    yield return inner;
        }

        /// <summary>What a command looks for and the page on top hasn't.</summary>
        sealed class Missing : Exception
        {
            public Missing(string message) : base(message) { }
        }

        static T One<T>(Element element) where T : Element =>
            Find<T>(element).FirstOrDefault() ?? throw new Missing($"no {typeof(T).Name} on this page");

        static T Pick<T>(IEnumerable<T> items, string key, Func<T, string> text)
        {
            var list = items.ToList();
            var index = int.TryParse(key, out var n)
                ? n - 1
                : list.FindIndex(item => text(item)?.Contains(key, StringComparison.OrdinalIgnoreCase) == true);
            if (index < 0 || index >= list.Count)
                throw new Missing($"no \"{key}\" on this page");
            return list[index];
        }

        public static void Run(Activity activity, string command)
        {
            var parts = command.Split(' ', 2);
            var key = parts.Length > 1 ? parts[1] : "";
            var root = Xamarin.Forms.Application.Current.MainPage as MasterDetailPage;
            var page = Screen.TopPage;
            try
            {
                switch (parts[0])
                {
                    case "menu":
                        root.IsPresented = true;
                        if (key.Length > 0)
                            Select(One<ListView>(root.Master), key);
                        break;
                    case "tap":
                        Select(One<ListView>(page), key);
                        break;
                    case "header":
                        var list = One<ListView>(page);
                        var group = Pick(Rows(list).Where(r => r.Header).ToList(), key, r => r.Text).Item;
                        var header = Cell(list, list.GroupHeaderTemplate, group);
                        // The tap goes to a header cell newly built from the template rather than
                        // the one on screen, and to the first of its views that has a tap
                        // recognizer.
                        var view = Find<View>(((ViewCell)header).View).First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
                        view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
                        break;
                    case "scroll":
                        // Every item row gets CellAppearing at once, in order; a real list raises
                        // it only for rows as they scroll into view.
                        var feed = One<ListView>(page);
                        foreach (var (_, item, _) in Rows(feed).Where(r => !r.Header).ToList())
                            feed.SendCellAppearing(Cell(feed, feed.ItemTemplate, item));
                        break;
                    case "pull":
                        One<ListView>(page).BeginRefresh();
                        break;
                    case "toolbar":
                        ((IMenuItemController)Pick(page.ToolbarItems, key, ToolbarName)).Activate();
                        break;
                    case "button":
                        ((IButtonController)Pick(Find<Button>(page), key, ButtonName)).SendClicked();
                        break;
                    case "link":
                        var web = One<WebView>(page);
                        var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = key }, key);
                        ((IWebViewController)web).SendNavigating(navigating);
                        // Navigated reports success without loading the address; a real WebView
                        // raises it only once the page has loaded, or reports a failure.
                        if (!navigating.Cancel)
                            ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, navigating.Source, key, WebNavigationResult.Success));
                        break;
                    case "back":
                        activity.OnBackPressed();
                        break;
                    case "yes":
                    case "no":
                        Screen.Answer(parts[0] == "yes");
                        break;
                    case "screen":
                        break;
                    default:
                        Console.WriteLine("[phone] commands: menu [TITLE], tap N|TEXT, header N|TEXT, scroll, pull, toolbar N|TEXT, button TEXT, link URL, back, yes, no, screen, quit");
                        break;
                }
            }
            catch (Missing missing)
            {
                Console.WriteLine("[phone] " + missing.Message);
            }
        }

        /// <summary>
        /// Only SelectedItem is set, so ItemSelected is raised but ItemTapped, which a real tap
        /// also raises, is not; picking the row that is already selected raises nothing.
        /// </summary>
        static void Select(ListView list, string key) =>
            list.SelectedItem = Pick(Rows(list).Where(r => !r.Header).ToList(), key, r => r.Text).Item;
    }
}
