using Android.Content;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using PelvaNo.Activities;
using PelvaNo.Classes;
using PelvaNo.Helpers;
using PelvaNo.WebApiHelpers;

namespace PelvaNo.Activities_Optimized;

/// <summary>
/// Opened by the splash screen. Logs the user in through ApiLoginHelper; the options menu leads to
/// the parameters (for a result: the new address and language), the about screen and the log file.
/// </summary>
[Activity(Label = "LoginActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
public class LoginActivity : AppCompatActivity
{
    private const int ParametersRequest = 1;

    private AppCompatEditText _txtUsername;
    private AppCompatEditText _txtPassword;
    private AppCompatCheckBox _chkRememberPassword;
    private AppCompatButton _btnLogin;

    // ------------------------------------------------------------
    protected override void OnCreate(Bundle savedInstanceState)
    {
        try
        {
            base.OnCreate(savedInstanceState);

            using (var pref = Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private))
            {
                // η γλώσσα ορίζεται πριν φορτωθούν τα κείμενα της οθόνης
                SetLanguage(pref.GetString("Language", "el"));

                SetContentView(Resource.Layout.ActivityLogin);
                Title = GetString(Resource.String.title_activity_Login);
                // ο διακομιστής που ισχύει φαίνεται κάτω από τον τίτλο
                SupportActionBar.Subtitle = pref.GetString("IpAddress", null);

                _txtUsername = FindViewById<AppCompatEditText>(Resource.Id.txtUsername);
                _txtPassword = FindViewById<AppCompatEditText>(Resource.Id.txtPassword);
                _chkRememberPassword = FindViewById<AppCompatCheckBox>(Resource.Id.chkRememberPassword);
                _btnLogin = FindViewById<AppCompatButton>(Resource.Id.btnLogin);

                // ApiLoginHelper saves the user and password at every login; they are filled in
                // only when the user asked to remember them.
                if (pref.GetBoolean("PasswordCbx", false))
                {
                    _txtUsername.Text = pref.GetString("Username", "");
                    _txtPassword.Text = pref.GetString("Password", "");
                    _chkRememberPassword.Checked = true;
                }
            }

            _btnLogin.Click += BtnLogin_Click;
        }
        catch (Exception ex)
        {
            CatchException.LogFile(this.Class.SimpleName, ex);
        }
    }

    // ------------------------------------------------------------
    private async void BtnLogin_Click(object sender, EventArgs e)
    {
        try
        {
            // 0 = σωστά στοιχεία, 1 = λάθος χρήστης ή κωδικός (401), 2 = άλλο σφάλμα
            int xResult = await ApiLoginHelper.AllLoginItems(this, _txtUsername.Text.Trim(), _txtPassword.Text, _chkRememberPassword.Checked);

            switch (xResult)
            {
                case 0:
                    // the error polling runs only for users with the PdaCheckErrors right
                    if (SettingsManager.Get<bool>(SettingsManager.PdaCheckErrors))
                    {
                        StartForegroundService(new Intent(this, typeof(PelvaNo.Services.PollingService)));
                    }
                    // the tables screen replaces the numpad when the user keeps the tables always visible
                    StartActivity(SettingsManager.Get<bool>("TablesAlwaysVisibile") ? typeof(TablesTopViewActivity) : typeof(NumpadActivity));
                    Finish();
                    break;
                case 1:
                    ToastHelper.Show(this, GetString(Resource.String.AuthorizationFailed), "");
                    break;
                default:
                    ToastHelper.Show(this, GetString(Resource.String.ErrorCheckLog), "");
                    break;
            }
        }
        catch (Exception ex)
        {
            CatchException.LogFile(this.Class.SimpleName, ex);
            ToastHelper.Show(this, ex.Message, "");
        }
    }

    // ------------------------------------------------------------
    public override bool OnCreateOptionsMenu(IMenu menu)
    {
        MenuInflater.Inflate(Resource.Menu.login_menu, menu);
        return base.OnCreateOptionsMenu(menu);
    }

    // ------------------------------------------------------------
    public override bool OnOptionsItemSelected(IMenuItem item)
    {
        switch (item.ItemId)
        {
            case Resource.Id.menuParameters:
                StartActivityForResult(typeof(ParametersActivity), ParametersRequest);
                return true;

            case Resource.Id.menuAbout:
                StartActivity(typeof(AboutActivity));
                return true;

            case Resource.Id.menuLogFile:
                StartActivity(typeof(LogFileActivity));
                return true;
        }
        return base.OnOptionsItemSelected(item);
    }

    // ------------------------------------------------------------
    protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
    {
        base.OnActivityResult(requestCode, resultCode, data);

        // ParametersActivity has already saved both values; the new address is shown and a new
        // language reloads the screen with its texts.
        if (requestCode == ParametersRequest && resultCode == Result.Ok && data != null)
        {
            SupportActionBar.Subtitle = data.GetStringExtra("IpAddress");

            if (SetLanguage(data.GetStringExtra("Language")))
            {
                Recreate();
            }
        }
    }

    // ------------------------------------------------------------
    /// <summary>
    /// Applies "el" or "en" to the app's resources; returns false when it is already in force.
    /// </summary>
    private bool SetLanguage(string language)
    {
        var xConfig = Resources.Configuration;
        if (xConfig.Locale?.Language == language)
        {
            return false;
        }

        var xLocale = new Java.Util.Locale(language);
        Java.Util.Locale.Default = xLocale;
        xConfig.SetLocale(xLocale);
        Resources.UpdateConfiguration(xConfig, Resources.DisplayMetrics);
        return true;
    }
}
