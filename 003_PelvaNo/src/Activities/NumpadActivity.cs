/*
 * Lets a user type a table code on a digit pad, or from an optional list of character tokens, and
 * shows the growing code as a toast after each press. Digit and token presses append to the shared
 * tableName string. Enter then either toggles training mode for the code 9999, or checks the code
 * against PdaTableDesignerModel before opening the next screen. Clear, Enter and any error reset
 * the code to empty. A partial wake lock and a high-performance Wi-Fi lock are held from OnCreate
 * until OnDestroy, and a positive change amount returned from a started activity is shown as a
 * snackbar.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net.Wifi;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using PelvaNo.Classes;
using PelvaNo.Helpers;
using PelvaNo.Activities_Optimized;
using Google.Android.Material.Snackbar;
using SQLite;
using SQLitePCL;
using System.Linq;
using System.Text.Json;
using PelvaNo.Models;
using AndroidX.Fragment.App;
using Android.Provider;
using Android.Net;
using PelvaNo.Adapter;
using System.Net.Http;
using FFImageLoading;
using FFImageLoading.Views;
using static Google.Android.Material.Snackbar.Snackbar;
using Android.Webkit;
using Google.Android.Material.AppBar;

namespace PelvaNo.Activities
{
    [Activity(Theme = "@style/AppTheme.NoActionBar", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class NumpadActivity : Connection
    {
        /// <summary>
        /// Acquired in OnCreate and released in OnDestroy; it is set to null after release so a
        /// later pass does not release it twice.
        /// </summary>
        private PowerManager.WakeLock wakeLock;

        /// <summary>
        /// Same lifetime as the wake lock, using high-performance Wi-Fi mode.
        /// </summary>
        private WifiManager.WifiLock wifiLock;

        /// <summary>
        /// The code being entered. Every digit or token press appends to it, and the empty string
        /// is how Enter detects that nothing was typed.
        /// </summary>
        string tableName = "";

        /// <summary>
        /// Filled only when ShowTableCharacters is true, otherwise null. List positions index
        /// straight into this array, so it must match the array given to the adapter.
        /// </summary>
        string[] tokens;

        protected override void OnDestroy()
        {
            base.OnDestroy();

            tokens = null;

            // These null checks matter because OnCreate catches its own failures, so the activity
            // can be destroyed without ever having acquired the locks.
            if (wakeLock != null)
            {
                wakeLock.Release();
                wakeLock.Dispose();
                wakeLock = null;
            }
            if (wifiLock != null)
            {
                wifiLock.Release();
                wifiLock.Dispose();
                wifiLock = null;
            }
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();

            CatchException.UsedMemory(Class.SimpleName);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // requestCode is not checked, so any Ok result that carries mChange is handled here,
            // not only the TableActivity result.
            if (resultCode == Result.Ok && data.HasExtra("mChange"))
            {
                // The double extra is converted to decimal for currency formatting. For example,
                // 2.5 shows as the change message followed by 2.50 in the current culture's
                // currency format.
                var mChange = Convert.ToDecimal(data.GetDoubleExtra("mChange", 0));
                if (mChange > 0)
                {
                    Snackbar.Make(FindViewById(Android.Resource.Id.Content), GetString(Resource.String.dialog_change) + " " + $"{mChange:c2}", Snackbar.LengthLong).Show();
                }
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // A failure anywhere in setup is logged and shown as a toast instead of crashing, so
            // the screen may end up only partly wired.
            try
            {
                base.OnCreate(savedInstanceState);

                SetContentView(Resource.Layout.Numpad);

                var BtnEnter = FindViewById<AppCompatButton>(Resource.Id.BtnEnter);
                var BtnClear = FindViewById<AppCompatButton>(Resource.Id.BtnClear);
                var BtnTablesView = FindViewById<AppCompatButton>(Resource.Id.BtnTablesView);

                // Must run after SetContentView, because it looks up the digit buttons in the
                // Numpad layout.
                InitNumPad();

                var pm = (PowerManager)GetSystemService(Context.PowerService);
                wakeLock = pm.NewWakeLock(WakeLockFlags.Partial, "MyWakeLock");
                wakeLock.Acquire();

                var wm = (WifiManager)GetSystemService(Context.WifiService);
                wifiLock = wm.CreateWifiLock(WifiMode.FullHighPerf, "MyWifiLock");
                wifiLock.Acquire();

                BtnEnter.Click += BtnEnter_Click;
                BtnClear.Click += BtnClear_Click;
                BtnTablesView.Click += BtnTablesView_Click;

                // When this is off, the token list is never set up and tokens stays null, so
                // Adapter_ItemClick is never wired.
                if (ShowTableCharacters == true)
                {
                    // For example, "A|B|C" gives three list items A, B and C; pressing B after
                    // typing 12 makes the code "12B".
                    tokens = TableCharacters.Split("|");
                    var recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
                    recyclerView.HasFixedSize = true;
                    var layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
                    recyclerView.SetLayoutManager(layoutManager);
                    var adapter = new adpMain(tokens);
                    recyclerView.SetAdapter(adapter);
                    recyclerView.Visibility = ViewStates.Visible;
                    adapter.ItemClick += Adapter_ItemClick;
                }
            }
            catch (Exception ex)
            {
                CatchException.LogFile(Class.SimpleName, ex);
                ToastHelper.Show(this, GetString(Resource.String.notification_error_occurred), "");
            }
        }

        private void BtnTablesView_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(TablesTopViewActivity));
            OverridePendingTransition(Resource.Animation.default_left_to_right_enter, Resource.Animation.default_left_to_right_exit);
        }

        private void BtnClear_Click(object sender, EventArgs e)
        {
            // Only resets the code and hides the current toast; nothing else is undone.
            tableName = "";
            ToastHelper.Hide();
        }

        private void BtnEnter_Click(object sender, EventArgs e)
        {
            // The order of checks matters. The empty check comes first, then the special code
            // 9999, so 9999 never reaches the database lookup even if a table has that name.
            if (tableName == "")
            {
                ToastHelper.Show(this, GetString(Resource.String.message_enter_code), "");
                return;
            }
            else if (tableName == "9999")
            {
                // The message is chosen from the value before the toggle: if training mode was on,
                // the deactivated message is shown.
                var trainingToast = TrainingMode ? GetString(Resource.String.dialog_training_deactive) : GetString(Resource.String.dialog_training_active);

                ToastHelper.Show(this, trainingToast, "");

                TrainingMode = !TrainingMode;
                // The new mode is stored under the key TrainingMode right after the in-memory
                // value flips.
                SharedPreferencesHelper.SetBool("TrainingMode", TrainingMode);

                tableName = "";
                return;
            }
            else
            {
                try
                {
                    // A parameterized EXISTS query that returns 1 when a row has exactly this name
                    // and 0 otherwise.
                    if (DatabaseHelper.db().ExecuteScalar<int>("select exists(select 1 from PdaTableDesignerModel where TableName = ?); ", tableName) == 0)
                    {
                        ToastHelper.Show(this, GetString(Resource.String.message_enter_table_code), "");
                    }
                    else
                    {
                        SaveTableName();
                    }

                    // The code is cleared after both outcomes, so the next entry starts fresh;
                    // SaveTableName has already stored the value by this point.
                    tableName = "";

                }
                catch (Exception ex)
                {
                    // The code is also cleared when the query or navigation throws, so a failed
                    // entry is not appended to.
                    tableName = "";

                    CatchException.LogFile(Class.SimpleName, ex);
                    ToastHelper.Show(this, GetString(Resource.String.notification_error_occurred), "");
                }
            }
        }

        private void Adapter_ItemClick(object sender, adpMainPreviewClickEventArgs e)
        {
            // Appends the token text at the clicked position, and the toast then echoes the full
            // combined code.
            tableName = tableName + tokens[e.Position];

            ShowTableNameAsToast();
        }

        public void InitNumPad()
        {
            var BtnZero = FindViewById<AppCompatButton>(Resource.Id.btnZero);
            var BtnOne = FindViewById<AppCompatButton>(Resource.Id.btnOne);
            var BtnTwo = FindViewById<AppCompatButton>(Resource.Id.btnTwo);
            var BtnThree = FindViewById<AppCompatButton>(Resource.Id.btnThree);
            var BtnFour = FindViewById<AppCompatButton>(Resource.Id.btnFour);
            var BtnFive = FindViewById<AppCompatButton>(Resource.Id.btnFive);
            var BtnSix = FindViewById<AppCompatButton>(Resource.Id.btnSix);
            var BtnSeven = FindViewById<AppCompatButton>(Resource.Id.btnSeven);
            var BtnEight = FindViewById<AppCompatButton>(Resource.Id.btnEight);
            var BtnNine = FindViewById<AppCompatButton>(Resource.Id.btnNine);

            // Each digit button appends its digit and shows the whole code, so pressing 1 then 2
            // shows "12".
            BtnZero.Click += (sender, e) =>
            {
                tableName += "0";
                ShowTableNameAsToast();
            };

            BtnOne.Click += (sender, e) =>
            {
                tableName += "1";
                ShowTableNameAsToast();
            };

            BtnTwo.Click += (sender, e) =>
            {
                tableName += "2";
                ShowTableNameAsToast();
            };

            BtnThree.Click += (sender, e) =>
            {
                tableName += "3";
                ShowTableNameAsToast();
            };

            BtnFour.Click += (sender, e) =>
            {
                tableName += "4";
                ShowTableNameAsToast();
            };

            BtnFive.Click += (sender, e) =>
            {
                tableName += "5";
                ShowTableNameAsToast();
            };

            BtnSix.Click += (sender, e) =>
            {
                tableName += "6";
                ShowTableNameAsToast();
            };

            BtnSeven.Click += (sender, e) =>
            {
                tableName += "7";
                ShowTableNameAsToast();
            };

            BtnEight.Click += (sender, e) =>
            {
                tableName += "8";
                ShowTableNameAsToast();
            };

            BtnNine.Click += (sender, e) =>
            {
                tableName += "9";
                ShowTableNameAsToast();
            };
        }

        public override void OnBackPressed()
        {
            // Only the positive choice does anything: it finishes this activity and the ones below
            // it in the task with the same affinity. base.OnBackPressed is never called, so Back
            // on its own only opens the dialog.
            EventHandler<DialogClickEventArgs> positiveOnClick = (s, e) =>
            {
                FinishAffinity();
            };

            QuestionDialogHelper.Show(this, GetString(Resource.String.notification_exit_order), GetString(Resource.String.dialog_exit_title), GetString(Resource.String.dialog_exit_message), GetString(Resource.String.dialog_exit_no), null, positiveOnClick, null, null, DialogFlag.Empty);
        }

        private void SaveTableName()
        {
            // Stored under TableNumber before any screen is started.
            SharedPreferencesHelper.SetString("TableNumber", tableName);

            if (TrainingMode == true)
            {
                // In training mode, every item's KitchenQuantity is reset to 0 and the table
                // screen is skipped. CategoryForm then decides whether the category screen or the
                // inventory screen opens.
                DatabaseHelper.db().Query<PdaItemsModel>("Update PdaItemsModel set KitchenQuantity=0");

                if (CategoryForm == true)
                {
                    StartActivity(typeof(CategoryActivity));
                }
                else
                {
                    StartActivity(typeof(InventoryActivity));
                }
            }
            else
            {
                // In normal mode, TableActivity opens with request code 1, and its result comes
                // back through OnActivityResult.
                StartActivityForResult(typeof(TableActivity), 1);
            }

            // The same slide transition is used for whichever screen was started above.
            OverridePendingTransition(Resource.Animation.default_left_to_right_enter, Resource.Animation.default_left_to_right_exit);
        }

        private void ShowTableNameAsToast()
        {
            // Shows the raw code so far. Every caller appends to the code first, so an empty code
            // is not shown from here.
            ToastHelper.Show(this, tableName, "");
        }
    }
}
