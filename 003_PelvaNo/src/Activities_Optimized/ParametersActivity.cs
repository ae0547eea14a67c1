/*
 * Shows a settings screen whose fields are filled from the "Preferences" shared-preferences file
 * and written back when the save menu action is chosen. OnCreate binds the views and loads the
 * stored values, and OnResume refreshes the battery switch from the PowerManager each time the
 * screen comes back into view. Toggling that switch only opens the system battery-optimization
 * settings screen, while the other fields take effect only on save. Saving also returns the
 * address and language to the calling activity through SetResult before the screen closes.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using System;
using PelvaNo.Classes;
using PelvaNo.Helpers;

namespace PelvaNo.Activities_Optimized;

[Activity(Label = "ParametersActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
public class ParametersActivity : AppCompatActivity
{
    /// <summary>
    /// View references bound in OnCreate; the save action reads them back to build the stored
    /// values.
    /// </summary>
    private AppCompatEditText _txtIpAddress;
    private AppCompatEditText _txtEftPosID;
    private SwitchCompat _swBatterySave;
    private SwitchCompat _swLanguage;
    private SwitchCompat _swBasketOldStyle;
    private SwitchCompat _swNfcPayment;

    // ------------------------------------------------------------
    public override void Finish()
    {
        // Any exception from finishing or from the transition is swallowed, so closing the screen
        // never throws from here.
        try
        {
            base.Finish();

            // Runs after base.Finish so the scale animation replaces the default exit transition
            // for this close.
            OverridePendingTransition(Resource.Animation.activity_open_scale, Resource.Animation.activity_close_scale);
        }
        catch
        {
        }
    }

    // ------------------------------------------------------------
    protected override void OnCreate(Android.OS.Bundle savedInstanceState)
    {
        try
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ActivityParameters);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            Title = GetString(Resource.String.id_57);

            // connect to form objects below this line
            _txtIpAddress = FindViewById<AppCompatEditText>(Resource.Id.txtIpAddress);
            _txtEftPosID = FindViewById<AppCompatEditText>(Resource.Id.txtEftPosID);
            _swBatterySave = FindViewById<SwitchCompat>(Resource.Id.swBatterySave);
            _swLanguage = FindViewById<SwitchCompat>(Resource.Id.swLanguage);
            _swBasketOldStyle = FindViewById<SwitchCompat>(Resource.Id.swBasketOldStyle);
            _swNfcPayment = FindViewById<SwitchCompat>(Resource.Id.swNfcPayment);

            // The same file name and keys are used by the save action and by the starting
            // activity, which writes defaults on first run.
            using (ISharedPreferences pref = Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private))
            {
                _txtIpAddress.Text = pref.GetString("IpAddress", null);
                // A missing EftPosID reads as 1, which matches the fallback the save action writes
                // for empty input.
                _txtEftPosID.Text = pref.GetInt("EftPosID", 1).ToString();

                string xLanguage = pref.GetString("Language", "el"); // el or en
                // Any stored value other than "el" shows the switch as on, and saving it turns
                // that into "en".
                _swLanguage.Checked = (xLanguage != "el");
                _swBasketOldStyle.Checked = pref.GetBoolean("BasketOldStyle", false);
                _swNfcPayment.Checked = pref.GetBoolean("NfcPayment", false);
            }
            // subscribe to checked change event
            // handler for Switch Control Check Change
            _swBatterySave.CheckedChange += MyBatterySave_CheckedChange;
        }
        catch (Exception ex)
        {
            CatchException.LogFile(this.Class.SimpleName, ex);
        }
    }

    // ------------------------------------------------------------
    private void MyBatterySave_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
    {
        // The handler runs on every change of the switch, on or off, and only opens the system
        // screen; it stores nothing itself.
        var xIntent = new Intent();
        xIntent.SetAction("android.settings.IGNORE_BATTERY_OPTIMIZATION_SETTINGS");
        StartActivity(xIntent);
    }


    // ------------------------------------------------------------
    public override bool OnOptionsItemSelected(IMenuItem item)
    {
        int xItemID = item.ItemId;

        switch (xItemID)
        {
            // The action bar up arrow, enabled in OnCreate, behaves like the back key.
            case Android.Resource.Id.Home:
                OnBackPressed();
                return true;

            case Resource.Id.action_save:
                // Unchecked saves "el" and checked saves "en".
                string xLanguage = "el";
                if (_swLanguage.Checked == true)
                {
                    xLanguage = "en";
                }
                // Blank input becomes "1", so Convert.ToInt32 below always gets text; for example
                // "  " trims to "" and is saved as 1.
                _txtEftPosID.Text = _txtEftPosID.Text.Trim();
                if (_txtEftPosID.Text == "")
                {
                    _txtEftPosID.Text = "1";
                }

                using (var pref = Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private))
                using (var prefEditor = pref.Edit())
                {
                    // Spaces are stripped from the entered address, so "a b" is stored as "ab",
                    // under both address keys.
                    prefEditor.PutString("IpAddress", _txtIpAddress.Text.Trim().Replace(" ", ""));
                    prefEditor.PutString("MainIpAddress", _txtIpAddress.Text.Trim().Replace(" ", ""));
                    prefEditor.PutInt("EftPosID", Convert.ToInt32(_txtEftPosID.Text));
                    prefEditor.PutString("Language", xLanguage);
                    prefEditor.PutBoolean("BasketOldStyle", _swBasketOldStyle.Checked);
                    prefEditor.PutBoolean("NfcPayment", _swNfcPayment.Checked);
                    // Apply writes the changes in the background, so the new values are readable
                    // from this preferences object at once but are saved to disk later.
                    prefEditor.Apply();
                }
                var xIntent = new Intent();
                xIntent.PutExtra("IpAddress", _txtIpAddress.Text.Trim().Replace(" ", ""));
                xIntent.PutExtra("Language", xLanguage);
                // The calling activity receives the cleaned address and the language code as
                // extras with an Ok result, then the back call closes this screen.
                SetResult(Result.Ok, xIntent);

                OnBackPressed();
                return true;
        }
        return base.OnOptionsItemSelected(item);
    }

    // ------------------------------------------------------------
    public override void OnBackPressed()
    {
        base.OnBackPressed();
    }

    // ------------------------------------------------------------
    public override bool OnCreateOptionsMenu(IMenu menu)
    {
        // Adds the save item that is handled as action_save in OnOptionsItemSelected.
        MenuInflater.Inflate(Resource.Menu.save1_menu, menu);
        return base.OnCreateOptionsMenu(menu);
    }

    // ------------------------------------------------------------
    private void CheckBatterySettings()
    {
        // unsubscribe
        _swBatterySave.CheckedChange -= MyBatterySave_CheckedChange;

        // The switch is set from the real system state, so it reflects the change after the user
        // comes back from the settings screen.
        string xPackageName = PackageName;

        var service = (Android.OS.PowerManager)GetSystemService(Android.Content.Context.PowerService);
        // On means the app is still subject to battery optimization; off means the system exempts
        // it.
        _swBatterySave.Checked = !service.IsIgnoringBatteryOptimizations(xPackageName);
        // subscribe to checked change event
        _swBatterySave.CheckedChange += MyBatterySave_CheckedChange;
    }

    // ------------------------------------------------------------
    protected override void OnResume()
    {
        base.OnResume();
        // Refreshing here, not only in OnCreate, picks up a change the user made in the battery
        // settings screen opened by the switch.
        CheckBatterySettings();

        // The screen's pixel width and height are shown as a toast, for example "1080,2340", each
        // time the screen resumes.
        var xMetrics = new DisplayMetrics();
        WindowManager.DefaultDisplay.GetMetrics(xMetrics);
        int height = xMetrics.HeightPixels;
        int width = xMetrics.WidthPixels;
        ToastHelper.Show(this, $"{width},{height}", "");
    }
}
