// Stand-in for the phone's screen and touch: the driving API of the app on the platform stand-in,
// used by the console device (Program.cs) and by the tests (no screen scraping).
// Every action runs on the UI thread and returns once the app is idle again.
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using SOThree.SlidingUpPanelLib;

namespace StandIn
{
    /// <summary>A user mistake (no such view, no dialog...), as opposed to an app crash.</summary>
    public class DeviceException(string message) : Exception(message);

    public sealed class Phone
    {
        int _seen;
        Phone() { }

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

        static string IdName(int id)
        {
            try { return id == 0 ? null : id == Android.Resource.Id.Content ? "content" : Platform.Res.GetResourceEntryName(id); }
            catch (Exception) { return null; }
        }

        public bool WaitIdle(int timeoutMs = 30000) => Platform.Loop.WaitIdle(timeoutMs);

        // ---------------- finding views

        /// <summary>The window the user touches: the open dialog's view, else the activity's.</summary>
        View Window => Dialog != null ? Dialog.View : Activity?.ContentView;

        static IEnumerable<(View view, int depth)> Visible(View v, int depth = 0)
        {
            if (v == null || v.Visibility != ViewStates.Visible) yield break;
            yield return (v, depth);
            if (v is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++)
                    if (g.Shows(g.GetChildAt(i)))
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

        public void Tap(string selector) { var v = Touched(Find(selector), x => x.Clickable); Do(() => v?.PerformClick()); }
        public void Long(string selector) { var v = Touched(Find(selector), x => x.LongClickable); Do(() => v?.PerformLongClick()); }

        /// <summary>Android's touch dispatch at the view's centre: a view that does not take the touch
        /// (no listener; buttons always take it) passes it to the siblings under it at that point (a
        /// floor-plan label: its table image), then to its parent (a row's text: the row).</summary>
        static View Touched(View v, Func<View, bool> takes)
        {
            float x = 0, y = 0;
            bool placed = false; // the spot is known once a view with a size is reached
            for (; v != null; v = v.Parent as View)
            {
                if (takes(v)) return v;
                if (!placed && v.Width > 0) (x, y, placed) = (v.Left + v.Width / 2f, v.Top + v.Height / 2f, true);
                if (v.Parent is not ViewGroup g) break;
                for (int i = IndexOf(g, v) - 1; placed && i >= 0; i--)
                    if (g.GetChildAt(i) is { Visibility: ViewStates.Visible } b && takes(b) && b.Left <= x && x < b.Right && b.Top <= y && y < b.Bottom) return b;
                (x, y) = (x + g.Left, y + g.Top);
            }
            return null;
        }

        static int IndexOf(ViewGroup g, View child)
        {
            for (int i = 0; i < g.ChildCount; i++) if (g.GetChildAt(i) == child) return i;
            return -1;
        }

        /// <summary>Types into an EditText, or into the search box of an options-menu item.</summary>
        public void Type(string selector, string text)
        {
            if (Dialog == null && Activity != null && Items(Activity.OptionsMenu).FirstOrDefault(i => IdName(i.ItemId) == selector)?.ActionView is SearchView sv)
            {
                Do(() => sv.SetQuery(text, false));
                return;
            }
            var v = Find<EditText>(selector);
            Do(() => v.Text = text);
        }

        /// <summary>Sets the NumberPicker of the open dialog, as the user's scroll does.</summary>
        public void Pick(int value)
        {
            var picker = Visible(Dialog?.View).Select(x => x.view).OfType<NumberPicker>().FirstOrDefault()
                ?? throw new DeviceException("no number picker on screen");
            if (value < picker.MinValue || value > picker.MaxValue) throw new DeviceException($"{value} is not within {picker.MinValue}..{picker.MaxValue}");
            Do(() => picker.Pick(value));
        }

        /// <summary>Chooses an item of the open popup menu (its submenus too) by title or id name.</summary>
        public void Popup(string item)
        {
            var popup = Platform.Popup ?? throw new DeviceException("no popup menu");
            var shown = Items(popup.Shown);
            var choice = shown.Concat(shown.Where(i => i.HasSubMenu).SelectMany(i => Items(i.SubMenu)))
                .FirstOrDefault(i => i.TitleFormatted?.ToString() == item.Trim('"') || IdName(i.ItemId) == item)
                ?? throw new DeviceException($"no popup item {item}");
            if (!shown.Contains(choice)) Do(() => popup.Choose(shown.First(i => i.HasSubMenu && Items(i.SubMenu).Contains(choice))));
            Do(() => popup.Choose(choice));
        }

        /// <summary>The visible items of a menu (none without a menu).</summary>
        static List<IMenuItem> Items(IMenu m) => m == null ? [] : Enumerable.Range(0, m.Size()).Select(m.GetItem).Where(i => i.IsVisible).ToList();

        RecyclerView Rows(string recycler, params int[] rows)
        {
            var rv = Find<RecyclerView>(recycler);
            foreach (var r in rows)
                if (r < 0 || r >= rv.ChildCount) throw new DeviceException($"{recycler} has no row {r}");
            return rv.TouchHelper != null ? rv : throw new DeviceException($"{recycler} has no swipe/drag");
        }

        /// <summary>Swipes a row of a RecyclerView across, left or right.</summary>
        public void Swipe(string recycler, int row, string direction)
        {
            int dir = direction == "left" ? ItemTouchHelper.Left : direction == "right" ? ItemTouchHelper.Right : throw new DeviceException("swipe left or right");
            var helper = Rows(recycler, row).TouchHelper;
            bool moved = false;
            Do(() => moved = helper.Swipe(row, dir));
            if (!moved) throw new DeviceException($"row {row} does not swipe {direction}");
        }

        /// <summary>Long-presses a row of a RecyclerView and drags it onto another row.</summary>
        public void Drag(string recycler, int from, int to)
        {
            var helper = Rows(recycler, from, to).TouchHelper;
            bool moved = false;
            Do(() => moved = helper.Drag(from, to));
            if (!moved) throw new DeviceException($"row {from} does not drag");
        }

        /// <summary>Turns the phone between portrait and landscape.</summary>
        public void Rotate() { Platform.Rotate(); WaitIdle(); }

        /// <summary>Pulls a SwipeRefreshLayout down (refresh).</summary>
        public void Pull(string selector)
        {
            var v = Find<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>(selector);
            Do(v.Pull);
        }

        /// <summary>Another app opens a link into this one (e.g. the payment app's answer).</summary>
        public void Open(string uri)
        {
            try { Platform.Loop.Invoke(() => Platform.OpenUri(uri)); }
            catch (InvalidOperationException e) { throw new DeviceException(e.Message); }
            WaitIdle();
        }

        public void Check(string selector, bool on) { var v = Find<CompoundButton>(selector); Do(() => v.Checked = on); }
        public void Wait(int ms) { Thread.Sleep(ms); WaitIdle(); }

        /// <summary>System back: cancels a cancelable dialog, else the activity's OnBackPressed.</summary>
        public void Back()
        {
            if (Platform.Popup is PopupMenu p) { Do(p.Dismiss); return; }
            var d = Dialog;
            if (d != null) { if (d.Cancelable) Do(d.Dismiss); return; }
            var a = Activity ?? throw new DeviceException("the app is closed");
            Do(a.OnBackPressed);
        }

        /// <summary>An options-menu item by title or id name; "home" is the Up arrow.</summary>
        public void Menu(string item)
        {
            var a = Activity ?? throw new DeviceException("the app is closed");
            if (Dialog != null) throw new DeviceException("a dialog is open");
            IMenuItem choice;
            if (item == "home")
            {
                if ((a as AppCompatActivity)?.SupportActionBar?.DisplayHomeAsUp != true) throw new DeviceException("no Up arrow");
                choice = new MenuItem(Android.Resource.Id.Home, "Up", true);
            }
            else
                choice = Items(a.OptionsMenu).FirstOrDefault(i =>
                    i.TitleFormatted?.ToString() == item.Trim('"') || (IdName(i.ItemId) ?? i.ItemId.ToString()) == item)
                    ?? throw new DeviceException($"no menu item {item}");
            Do(() => a.OnOptionsItemSelected(choice));
        }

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
                    case "pick": Pick(int.Parse(rest)); break;
                    case "popup": Popup(rest); break;
                    case "swipe": Swipe(first, int.Parse(after.Split(' ')[0]), after.Split(' ').Last()); break;
                    case "drag": Drag(first, int.Parse(after.Split(' ')[0]), int.Parse(after.Split(' ').Last())); break;
                    case "rotate": Rotate(); break;
                    case "pull": Pull(rest); break;
                    case "open": Open(rest); break;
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
                if (Platform.Popup?.Shown is IMenu pm)
                    sb.AppendLine("-- popup: " + string.Join(" | ", Items(pm).Select(i => $"{i.TitleFormatted} ({IdName(i.ItemId)}){(i.HasSubMenu ? " >" : "")}")));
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
            var items = Items(a.OptionsMenu).Select(i => $"{i.TitleFormatted} ({IdName(i.ItemId) ?? i.ItemId.ToString()})").ToList();
            if (items.Count > 0 && prefix == "") sb.AppendLine("  menu: " + string.Join(" | ", items));
        }

        void RenderDialog(StringBuilder sb, Dialog d)
        {
            var ad = d as AlertDialog;
            sb.AppendLine($"-- dialog: {ad?.Title}" + (d.Cancelable ? "" : " (not cancelable)"));
            if (ad?.Message != null) sb.AppendLine("  " + ad.Message);
            if (d.View != null) RenderViews(sb, d.View);
            if (ad?.Buttons.Count > 0)
                sb.AppendLine("  buttons: " + string.Join(" | ", ad.Buttons.OrderBy(b => -b.Key).Select(b =>
                    $"{(b.Key == -1 ? "positive" : b.Key == -2 ? "negative" : "neutral")} \"{b.Value}\"")));
        }

        void RenderViews(StringBuilder sb, View root)
        {
            foreach (var (v, depth) in Visible(root))
            {
                if (v.Parent is RecyclerView rv) sb.AppendLine($"  [{IdName(rv.Id)} row {IndexOf(rv, v)}]");
                var name = IdName(v.Id);
                var svg = (v as ImageView)?.Svg;
                var bg = v.Background?.ResId is int res and not 0 ? IdName(res) : null;
                if (name == null && v is not TextView && svg == null && bg == null || name == "content") continue;
                var line = new StringBuilder($"  {name ?? "-"} {v.GetType().Name}");
                if (v is CompoundButton cb) line.Append(cb.Checked ? " [x]" : " [ ]");
                if (v is TextView t)
                {
                    var text = t.Text;
                    if (t.IsPassword) text = new string('*', text.Length);
                    line.Append($" \"{text.Replace("\r", "").Replace("\n", "\n    ")}\"");
                    if (t.Hint != null && text.Length == 0) line.Append($" (hint: {t.Hint})");
                    if (t.PaintFlags.HasFlag(Android.Graphics.PaintFlags.StrikeThruText)) line.Append(" (struck)");
                }
                if (svg != null && Regex.Match(svg, @"fill\s*[=:]\s*[""']?(#[0-9A-Fa-f]{3,8})") is { Success: true } fill) line.Append($" (svg fill {fill.Groups[1].Value})");
                if (bg != null) line.Append($" (background {bg})");
                if (v is SlidingUpPanelLayout panel) line.Append($" (panel {panel.GetPanelState()})");
                if (v is NumberPicker np)
                    line.Append($" (value {np.Value} of {np.MinValue}..{np.MaxValue}" + (np.DisplayedValues is { } dv ? ": " + string.Join(" | ", dv) : "") + ")");
                sb.AppendLine(line.ToString());
            }
        }
    }
}
