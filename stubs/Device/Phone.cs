// Stand-in for the phone's screen and touch: the driving API of the app on the platform stand-in,
// used by the console device (Program.cs) and by the tests (no screen scraping).
// Every action runs on the UI thread and returns once the app is idle again.
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace StandIn
{
    /// <summary>A user mistake (no such view, no dialog...), as opposed to an app crash.</summary>
    public class DeviceException(string message) : Exception(message);

    public sealed class Phone
    {
        int _seen;
        Phone() { _seen = 0; }

        /// <summary>Starts the app from its launcher with this data folder (preferences, files and
        /// $HOME for SQLite live there; the same folder again keeps them). Waits until idle.</summary>
        public static Phone Start(string dataDir)
        {
            Platform.Start(typeof(PelvaNo.Resource).Assembly, dataDir);
            return new Phone();
        }

        public Activity Activity => Platform.Top;
        public IReadOnlyList<Activity> Stack => Platform.Stack;
        /// <summary>Every activity created since the start, in order (finished ones too).</summary>
        public IReadOnlyList<Activity> History => Platform.History;
        public Dialog Dialog => Platform.Dialogs.LastOrDefault();
        public IReadOnlyCollection<Exception> Crashes => Platform.Crashes;

        /// <summary>Toasts, snackbars and screens started outside the app since the last call.</summary>
        public List<string> TakeEvents()
        {
            var list = new List<string>();
            while (Platform.Events.TryDequeue(out var e)) list.Add(e);
            return list;
        }

        public int Id(string name) => Platform.Res.GetIdentifier(name, "id", null) is int id && id != 0
            ? id : throw new DeviceException($"no id named {name}");

        public string IdName(int id)
        {
            try { return id == 0 ? null : id == Android.Resource.Id.Content ? "content" : Platform.Res.GetResourceEntryName(id); }
            catch (Exception) { return null; }
        }

        public bool WaitIdle(int timeoutMs = 30000) => Platform.Loop.WaitIdle(timeoutMs);

        // ---------------- finding views

        /// <summary>The window the user touches: the open dialog's view, else the activity's.</summary>
        View Window => (Dialog as AlertDialog)?.View ?? (Dialog != null ? null : Activity?.ContentView);

        static IEnumerable<(View view, int depth)> Visible(View v, int depth = 0)
        {
            if (v == null || v.Visibility != ViewStates.Visible) yield break;
            yield return (v, depth);
            if (v is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++)
                    foreach (var c in Visible(g.GetChildAt(i), depth + 1)) yield return c;
        }

        /// <summary>Selector: an id name, "id#n" (n-th match from 0, e.g. a row) or "\"text\"".</summary>
        public View Find(string selector)
        {
            int n = 0;
            int hash = selector.LastIndexOf('#');
            if (!selector.StartsWith('"') && hash > 0) { n = int.Parse(selector[(hash + 1)..]); selector = selector[..hash]; }
            List<View> found = null;
            Platform.Loop.Invoke(() =>
            {
                var views = Visible(Window).Select(x => x.view);
                found = selector.StartsWith('"')
                    ? views.Where(v => v is TextView t && t.Text.Trim() == selector.Trim('"')).ToList()
                    : views.Where(v => v.Id == Id(selector)).ToList();
            });
            return n < found.Count ? found[n] : throw new DeviceException($"no visible view {selector}" + (n > 0 ? $"#{n}" : ""));
        }

        public T Find<T>(string selector) where T : View =>
            Find(selector) as T ?? throw new DeviceException($"{selector} is not a {typeof(T).Name}");

        // ---------------- actions

        void Do(Action action)
        {
            Platform.Loop.Post(action);
            WaitIdle();
        }

        public void Tap(string selector) { var v = Find(selector); Do(() => Touch(v, x => x.PerformClick())); }
        public void Long(string selector) { var v = Find(selector); Do(() => Touch(v, x => x.PerformLongClick())); }

        /// <summary>Android's touch dispatch at the view's centre: a view that does not handle the touch
        /// passes it to the siblings under it at that point (a floor-plan label: its table image), then
        /// to its parent (a row's text: the row).</summary>
        static void Touch(View v, Func<View, bool> perform)
        {
            for (View x = v; x != null; x = x.Parent as View)
            {
                if (perform(x)) return;
                if (x.Parent is not ViewGroup g) continue;
                int cx = x.Left + x.Width / 2, cy = x.Top + x.Height / 2, i = 0;
                while (i < g.ChildCount && g.GetChildAt(i) != x) i++;
                for (i--; i >= 0; i--)
                    if (g.GetChildAt(i) is { Visibility: ViewStates.Visible } s && s.Left <= cx && cx < s.Right && s.Top <= cy && cy < s.Bottom && perform(s)) return;
            }
        }
        public void Type(string selector, string text) { var v = Find<EditText>(selector); Do(() => v.Text = text); }
        public void Check(string selector, bool on) { var v = Find<CompoundButton>(selector); Do(() => v.Checked = on); }
        public void Wait(int ms) { Thread.Sleep(ms); WaitIdle(); }

        /// <summary>System back: cancels a cancelable dialog, else the activity's OnBackPressed.</summary>
        public void Back()
        {
            var d = Dialog;
            if (d != null) { if (d.Cancelable) Do(d.Dismiss); return; }
            var a = Activity ?? throw new DeviceException("the app is closed");
            Do(a.OnBackPressed);
        }

        /// <summary>An options-menu item by title or id name; "home" is the Up arrow.</summary>
        public void Menu(string item)
        {
            var a = Activity ?? throw new DeviceException("the app is closed");
            IMenuItem choice;
            if (item == "home")
            {
                if ((a as AppCompatActivity)?.SupportActionBar?.DisplayHomeAsUp != true) throw new DeviceException("no Up arrow");
                choice = new MenuItem(Android.Resource.Id.Home, "Up", true);
            }
            else
                choice = MenuItems(a).FirstOrDefault(i => i.IsVisible &&
                    (i.TitleFormatted?.ToString() == item.Trim('"') || IdName(i.ItemId) == item))
                    ?? throw new DeviceException($"no menu item {item}");
            Do(() => a.OnOptionsItemSelected(choice));
        }

        static IEnumerable<IMenuItem> MenuItems(Activity a) =>
            a.OptionsMenu is IMenu m ? Enumerable.Range(0, m.Size()).Select(m.GetItem) : [];

        /// <summary>Presses a button of the open dialog: positive, negative, neutral or its "text".</summary>
        public void Button(string which)
        {
            var d = Dialog as AlertDialog ?? throw new DeviceException("no dialog with buttons");
            int key = which switch
            {
                "positive" => -1, "negative" => -2, "neutral" => -3,
                _ => d.Buttons.FirstOrDefault(b => b.Value == which.Trim('"'), new(0, null)).Key,
            };
            if (!d.Buttons.ContainsKey(key)) throw new DeviceException($"no button {which}");
            Do(() => d.Press(key));
        }

        // ---------------- the screen

        /// <summary>Runs one device command (DESIGN.md "The device") and returns what the phone shows.</summary>
        public string Run(string line)
        {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string cmd = space < 0 ? line : line[..space], rest = space < 0 ? "" : line[(space + 1)..].Trim();
            string first = rest.StartsWith('"') ? rest[..(rest.IndexOf('"', 1) + 1)] : rest.Split(' ')[0];
            string after = rest[first.Length..].Trim();
            try
            {
                switch (cmd)
                {
                    case "screen": break;
                    case "tap": Tap(rest); break;
                    case "long": Long(rest); break;
                    case "type": Type(first, after.Length > 1 && after[0] == '"' && after[^1] == '"' ? after[1..^1] : after); break;
                    case "check": Check(first, after == "on"); break;
                    case "back": Back(); break;
                    case "menu": Menu(rest); break;
                    case "button": Button(rest); break;
                    case "wait": Wait(int.Parse(rest)); break;
                    default: throw new DeviceException($"unknown command {cmd}");
                }
            }
            catch (DeviceException e) { return "error: " + e.Message + "\n" + Screen(); }
            return Screen();
        }

        /// <summary>The screens opened and closed since the last call, the current screen, the open
        /// dialog, the options menu and what was recorded (toasts...).</summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            Platform.Loop.Invoke(() =>
            {
                for (; _seen < History.Count; _seen++)
                    if (!Stack.Contains(History[_seen]) && !History[_seen].IsRecreated) Render(sb, History[_seen], "(opened and closed) ");
                if (Activity == null) sb.AppendLine("(the app is closed)");
                else Render(sb, Activity, "");
                if (Dialog is Dialog d) RenderDialog(sb, d);
                foreach (var e in TakeEvents()) sb.AppendLine(e);
                foreach (var c in Crashes.Except(_crashes).ToList()) { _crashes.Add(c); sb.AppendLine("!! crash: " + c); }
            });
            return sb.ToString();
        }

        readonly HashSet<Exception> _crashes = new();

        void Render(StringBuilder sb, Activity a, string prefix)
        {
            var bar = (a as AppCompatActivity)?.SupportActionBar;
            sb.Append($"== {prefix}{a.GetType().Name}");
            if (bar != null)
                sb.Append($"  [{(bar.DisplayHomeAsUp ? "< " : "")}{a.Title}{(bar.Subtitle != null ? " | " + bar.Subtitle : "")}]");
            sb.AppendLine();
            RenderViews(sb, a.ContentView);
            var items = MenuItems(a).Where(i => i.IsVisible).Select(i => $"{i.TitleFormatted} ({IdName(i.ItemId)})").ToList();
            if (items.Count > 0 && prefix == "") sb.AppendLine("  menu: " + string.Join(" | ", items));
        }

        void RenderDialog(StringBuilder sb, Dialog d)
        {
            var ad = d as AlertDialog;
            sb.AppendLine($"-- dialog: {ad?.Title}" + (d.Cancelable ? "" : " (not cancelable)"));
            if (ad?.Message != null) sb.AppendLine("  " + ad.Message);
            if (ad?.View != null) RenderViews(sb, ad.View);
            if (ad?.Buttons.Count > 0)
                sb.AppendLine("  buttons: " + string.Join(" | ", ad.Buttons.OrderBy(b => -b.Key).Select(b =>
                    $"{(b.Key == -1 ? "positive" : b.Key == -2 ? "negative" : "neutral")} \"{b.Value}\"")));
        }

        void RenderViews(StringBuilder sb, View root)
        {
            foreach (var (v, depth) in Visible(root))
            {
                var name = IdName(v.Id);
                if (name == null && v is not TextView || name == "content") continue;
                var line = new StringBuilder($"  {name ?? "-"} {v.GetType().Name}");
                if (v is CompoundButton cb) line.Append(cb.Checked ? " [x]" : " [ ]");
                if (v is TextView t)
                {
                    var text = t.Text;
                    if (t.IsPassword) text = new string('*', text.Length);
                    line.Append($" \"{text.Replace("\r", "").Replace("\n", "\n    ")}\"");
                    if (t.Hint != null && text.Length == 0) line.Append($" (hint: {t.Hint})");
                }
                sb.AppendLine(line.ToString());
            }
        }
    }
}
