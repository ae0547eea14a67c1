/*
 * Displays one of two text logs from the app-specific external files directory: "Log.txt", shown
 * on open, or "UsedMemory.txt". Buttons switch between the two logs, and a third button deletes
 * whichever log is currently chosen. The memoryLog field holds that choice and ties the three
 * actions together. Each open method sets it before reading, and the clear action reads it to pick
 * which file to delete. Reads are asynchronous, so each open method checks the choice again after
 * awaiting. This way a slow read of the log that is no longer chosen cannot replace the text of
 * the newer choice.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using System.IO;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using PelvaNo.Classes;

namespace PelvaNo.Activities
{
    [Activity(Label = "Log File", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class LogFileActivity : AppCompatActivity
    {

        private AppCompatTextView txtLogFile;
        /// <summary>
        /// True while "UsedMemory.txt" is the chosen log. It starts false and is set false again by
        /// OpenLogFile.
        /// </summary>
        private bool memoryLog;
        
        protected override void OnCreate(Bundle savedInstanceState)

        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.LogFile);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                txtLogFile = FindViewById<AppCompatTextView>(Resource.Id.LogFileData);


                var btnClearLogs = FindViewById<Button>(Resource.Id.btnClearLogs);
                btnClearLogs.Click += (s, e) =>
                {
                    ClearLogs();
                };

                var btnGetMemoryLog = FindViewById<Button>(Resource.Id.btnGetMemoryLog);
                btnGetMemoryLog.Click += (s, e) =>
                {
                    OpenMemoryLog();
                };
                
                var btnGetAppLog = FindViewById<Button>(Resource.Id.btnGetAppLog);
                btnGetAppLog.Click += (s, e) =>
                {
                    OpenLogFile();
                };

                // Opens the app log at start, which also sets memoryLog to false before any button
                // is used.
                OpenLogFile();
            }
            catch (System.Exception ex)
            {
                CatchException.LogFile(this.Class.SimpleName, ex);
            }
        }

        /// <summary>
        /// An async void method: the click handler returns at once and does not wait for the read.
        /// Only the try block here keeps a read failure from crashing the app.
        /// </summary>
        private async void OpenMemoryLog()
        {
            try
            {
                // The waiting text stays on screen if the file does not exist, because nothing
                // replaces it in that case.
                txtLogFile.Text = GetString(Resource.String.LogWaitingOpen);
                memoryLog = true;
                // GetExternalFilesDir(null) is the root of the app's own external files directory.
                var memoryNewFile = Path.Combine(Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath, "UsedMemory.txt");
                if (File.Exists(memoryNewFile))
                {
                    var Data = await File.ReadAllTextAsync(memoryNewFile);
                    // Shown only if this log is still the chosen one and was not cleared meanwhile.
                    if (memoryLog && File.Exists(memoryNewFile)) txtLogFile.Text = Data;
                }
            }
            catch (System.Exception ex)
            {
                CatchException.LogFile(this.Class.SimpleName, ex);
            }
        }

        private async void OpenLogFile()
        {
            try
            {
                txtLogFile.Text = GetString(Resource.String.LogWaitingOpen);
                memoryLog = false;
                var logNewFile = Path.Combine(Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath, "Log.txt");
                if (File.Exists(logNewFile))
                {
                    var logData = await File.ReadAllTextAsync(logNewFile);
                    // Example: the user taps the app log and then, before that read finishes, the
                    // memory log. memoryLog is then true, so the app-log text is dropped. The
                    // File.Exists check also drops text from a file that was cleared during the
                    // read.
                    if (!memoryLog && File.Exists(logNewFile)) txtLogFile.Text = logData;
                }
            }
            catch (System.Exception ex)
            {
                CatchException.LogFile(this.Class.SimpleName, ex);
            }
        }

        /// <summary>
        /// The file to delete is chosen by memoryLog, so it always matches the log last opened. "-"
        /// replaces the text in both cases. File.Delete does not throw when the file itself is
        /// missing.
        /// </summary>
        private void ClearLogs()
        {
            try
            {
                if (!memoryLog)
                {
                    var logNewFile = Path.Combine(Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath, "Log.txt");
                    File.Delete(logNewFile);
                    txtLogFile.Text = "-";
                }
                else
                {
                    var memoryNewFile = Path.Combine(Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath, "UsedMemory.txt");
                    File.Delete(memoryNewFile);
                    txtLogFile.Text = "-";
                }
            }
            catch (System.Exception ex)
            {
                CatchException.LogFile(this.Class.SimpleName, ex);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Same closing as OnBackPressed; returning true marks the Home item as handled.
                base.OnBackPressed();
                OverridePendingTransition(Resource.Animation.animation_enter_left_activity, Resource.Animation.animation_leave_right_activity);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            OverridePendingTransition(Resource.Animation.animation_enter_left_activity, Resource.Animation.animation_leave_right_activity);
        }
    }
}
