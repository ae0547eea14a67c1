/*
 * Builds a table name from digit buttons and, when enabled, a list of extra tokens, then on Enter
 * checks that name against PdaTableDesignerModel rows, saves it with its EcrTableName and RoomID
 * to settings and opens TableActivity for a result. All input handlers share the pending name in
 * _tableName, and each key press shows the current value as a toast. Clear resets the name, and so
 * does Enter, whether it fails or succeeds. When TableActivity returns OK with a positive
 * "mChange" extra, the amount is shown in a Snackbar.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Snackbar;
using PelvaNo.Adapter;
using PelvaNo.Classes;
using PelvaNo.Helpers;
using PelvaNo.Models;
using PelvaNo.Services;

namespace PelvaNo.Activities_Optimized
{
    [Activity(Label = "NumpadActivity", Theme = "@style/AppTheme.NoActionBar", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class NumpadActivity : Connection
    {
        /// <summary>
        /// Set only when the "ShowTableCharacters" setting is on. Its indexes match the rows of the
        /// list adapter, so Adapter_ItemClick can look up a tapped row by position.
        /// </summary>
        private string[] _tokens;
        /// <summary>
        /// An empty string means nothing has been entered, and BtnEnter_Click tests for exactly
        /// that.
        /// </summary>
        private string _tableName = "";

        protected override void OnDestroy()
        {
            base.OnDestroy();

            _tokens = null;
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();

            CatchException.UsedMemory(Class.SimpleName);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A cancelled result, or one without the extra, is ignored.
            if (resultCode == Result.Ok && data.HasExtra("mChange"))
            {
                // The extra is read as a double and converted to decimal. A missing value defaults
                // to 0, which the check below filters out. For example, 2.5 is shown through "c2"
                // as a currency amount with two decimals in the current culture.
                decimal change = Convert.ToDecimal(data.GetDoubleExtra("mChange", 0));

                if (change > 0.00m)
                {
                    Snackbar.Make(FindViewById(Android.Resource.Id.Content), GetString(Resource.String.text_change) + " " + change.ToString("c2"), Snackbar.LengthLong).Show();
                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            AppActivityTracker.SetCurrentActivity(this);
        }

        //---------------------------------------------------------------------------------------------------------

        // UI
        //---------------------------------------------------------------------------------------------------------
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Any failure during setup is logged and shown as an error toast. Handlers that were
            // already attached before the failure stay wired.
            try
            {
                base.OnCreate(savedInstanceState);

                SetContentView(Resource.Layout.activity_numpad);

                AppCompatButton btnEnter = FindViewById<AppCompatButton>(Resource.Id.btnEnter);
                AppCompatButton btnClear = FindViewById<AppCompatButton>(Resource.Id.btnClear);
                AppCompatButton btnTablesView = FindViewById<AppCompatButton>(Resource.Id.btnTablesView);

                InitNumPad();

                btnEnter.Click += BtnEnter_Click;
                btnClear.Click += BtnClear_Click;
                btnTablesView.Click += BtnTablesView_Click;

                // When the setting is off, _tokens stays null and Adapter_ItemClick is never
                // attached. Only the digit buttons can then build a name.
                if (SettingsManager.Get<bool>("ShowTableCharacters"))
                {
                    // For example, a value of "A|B|C" gives three tokens, shown as three rows.
                    _tokens = TableCharacters.Split('|');

                    RecyclerView rvTables = FindViewById<RecyclerView>(Resource.Id.rvTables);
                    rvTables.HasFixedSize = true;

                    LinearLayoutManager layoutManager = new LinearLayoutManager(this, AndroidX.RecyclerView.Widget.LinearLayoutManager.Vertical, false);
                    rvTables.SetLayoutManager(layoutManager);

                    adpMain adapter = new adpMain(_tokens);
                    rvTables.SetAdapter(adapter);

                    rvTables.Visibility = ViewStates.Visible;

                    adapter.ItemClick += Adapter_ItemClick;
                }
            }
            catch (Exception exc)
            {
                CatchException.LogFile(Class.SimpleName, exc);
                ToastHelper.Show(this, GetString(Resource.String.text_error), "");
            }
        }

        //---------------------------------------------------------------------------------------------------------

        // Control Events
        //---------------------------------------------------------------------------------------------------------
        private void BtnTablesView_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(TablesTopViewActivity));
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_left);
        }

        private void BtnClear_Click(object sender, EventArgs e)
        {
            _tableName = "";
            ToastHelper.Hide();
        }

        private async void BtnEnter_Click(object sender, EventArgs e)
        {
            // An empty entry shows an error and never reaches the database.
            if (_tableName == "") { ToastHelper.Show(this, GetString(Resource.String.text_error_enter_table), ""); return; }

            string ecrTableName = "";
            int roomID = 0;

            // The name is bound through the "?" parameter. A result of 0 means no row matches, so
            // the name is cleared to let the user start again.
            int exists = await DatabaseHelper.dbAsync().ExecuteScalarAsync<int>("select exists(select 1 from PdaTableDesignerModel where TableName = ?); ", _tableName);
            if (exists == 0) { ToastHelper.Show(this, GetString(Resource.String.text_error_wrong_table), ""); _tableName = ""; return; }

            // If no row is returned, ecrTableName stays "" and roomID stays 0, and those defaults
            // are what get saved.
            var item = await DatabaseHelper.dbAsync().Table<PdaTableDesignerModel>().FirstOrDefaultAsync(x => x.TableName == _tableName);
            if (item != null)
            {
                // A null EcrTableName is stored as an empty string.
                ecrTableName = item.EcrTableName ?? "";
                roomID = item.RoomID;
            }

            SaveTableName(_tableName, ecrTableName, roomID);

            // Cleared after launching TableActivity, so returning to this screen starts from an
            // empty entry.
            _tableName = "";
        }

        private void Adapter_ItemClick(object sender, adpMainPreviewClickEventArgs e)
        {
            // The tapped token is appended to the digits. For example, "1" followed by the token
            // "A" gives "1A".
            _tableName += _tokens[e.Position];
            ShowTableNameAsToast();
        }

        public void InitNumPad()
        {
            AppCompatButton btn0 = FindViewById<AppCompatButton>(Resource.Id.btn0);
            AppCompatButton btn1 = FindViewById<AppCompatButton>(Resource.Id.btn1);
            AppCompatButton btn2 = FindViewById<AppCompatButton>(Resource.Id.btn2);
            AppCompatButton btn3 = FindViewById<AppCompatButton>(Resource.Id.btn3);
            AppCompatButton btn4 = FindViewById<AppCompatButton>(Resource.Id.btn4);
            AppCompatButton btn5 = FindViewById<AppCompatButton>(Resource.Id.btn5);
            AppCompatButton btn6 = FindViewById<AppCompatButton>(Resource.Id.btn6);
            AppCompatButton btn7 = FindViewById<AppCompatButton>(Resource.Id.btn7);
            AppCompatButton btn8 = FindViewById<AppCompatButton>(Resource.Id.btn8);
            AppCompatButton btn9 = FindViewById<AppCompatButton>(Resource.Id.btn9);

            // Each button appends its own digit to the pending name. Pressing 1 then 2 gives "12".
            btn0.Click += (sender, e) => { _tableName += "0"; ShowTableNameAsToast(); };
            btn1.Click += (sender, e) => { _tableName += "1"; ShowTableNameAsToast(); };
            btn2.Click += (sender, e) => { _tableName += "2"; ShowTableNameAsToast(); };
            btn3.Click += (sender, e) => { _tableName += "3"; ShowTableNameAsToast(); };
            btn4.Click += (sender, e) => { _tableName += "4"; ShowTableNameAsToast(); };
            btn5.Click += (sender, e) => { _tableName += "5"; ShowTableNameAsToast(); };
            btn6.Click += (sender, e) => { _tableName += "6"; ShowTableNameAsToast(); };
            btn7.Click += (sender, e) => { _tableName += "7"; ShowTableNameAsToast(); };
            btn8.Click += (sender, e) => { _tableName += "8"; ShowTableNameAsToast(); };
            btn9.Click += (sender, e) => { _tableName += "9"; ShowTableNameAsToast(); };
        }

        public override void OnBackPressed()
        {
            // Only the yes button has a handler. On yes, PollingService is stopped and
            // FinishAffinity closes this activity and those below it in the task.
            QuestionDialogHelper.Show(this, GetString(Resource.String.text_message_confirm), GetString(Resource.String.text_exit_app), GetString(Resource.String.text_yes), GetString(Resource.String.text_no), null, delegate (object s, DialogClickEventArgs e)
            {
                StopService(new Intent(this, typeof(PollingService)));
                this.FinishAffinity();
            }, null, null, DialogFlag.Empty);
        }

        private void SaveTableName(string tableName, string ecrTableName, int roomID)
        {
            // These values are written before TableActivity starts.
            SettingsManager.Set("TableNumber", tableName);
            SettingsManager.Set("EcrTableName", ecrTableName);
            SettingsManager.Set("RoomID", roomID);

            // Request code 1 is passed, but OnActivityResult does not check the request code. It
            // reacts to any OK result that carries "mChange".
            StartActivityForResult(typeof(TableActivity), 1);
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_left);
        }

        private void ShowTableNameAsToast()
        {
            // Shows the whole accumulated name, not just the last key pressed.
            ToastHelper.Show(this, _tableName, "");
        }

        //---------------------------------------------------------------------------------------------------------
    }
}
