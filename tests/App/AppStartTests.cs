/*
 * Drives the app from a cold start through the splash, login, Parameters, About and log-file
 * screens, as a user on the device would. Each test gets a fresh data folder from NewDataDir, so
 * settings from one test never reach another; a second Phone.Start on the same folder acts as an
 * app restart and shows what was saved. Tests check screen text, SettingsManager values, and the
 * events the phone records. The collection definition turns off parallel runs because the platform
 * is shared by the whole process.
 */
using System.Net;
using System.Net.Sockets;
using Android.Widget;
using AndroidX.AppCompat.App;
using PelvaNo.Activities;
using PelvaNo.Activities_Optimized;
using PelvaNo.Helpers;
using StandIn;
using Xunit;
using static PelvaNo.Tests.App.AppSession;

namespace PelvaNo.Tests.App;

/// <summary>The platform is one per process: app tests run one at a time.</summary>
[CollectionDefinition("Phone", DisableParallelization = true)]
public class PhoneCollection { }

/// <summary>Start, parameters, about and log file, driven as a user on the device would.</summary>
[Collection("Phone")]
public class AppStartTests
{
    /// <summary>
    /// The login screen shows the server address in its action bar subtitle, so tests read it there
    /// to check the saved address.
    /// </summary>
    static string Subtitle(Phone phone) => ((AppCompatActivity)phone.Activity).SupportActionBar.Subtitle;

    [Fact]
    public void Start_ShowsSplashVersion_WritesFirstRunDefaults_OpensLogin()
    {
        var data = NewDataDir();
        var phone = Phone.Start(data);

        // The splash stays in History but not in Stack, which holds only the login screen once
        // start-up is done.
        var splash = Assert.IsType<StartingImageActivity>(phone.History[0]);
        var version = splash.FindViewById<AndroidX.AppCompat.Widget.AppCompatTextView>(Resource.Id.txvVersion);
        Assert.Equal("Powered by torveVan Version 6.01", version.Text);
        Assert.Equal(0f, version.TranslationX);
        Assert.IsType<LoginActivity>(Assert.Single(phone.Stack));

        // These are the first-run defaults, written before any user input, with the default server
        // address shown as the subtitle.
        Assert.True(SettingsManager.Get<bool>(SettingsManager.Activated));
        Assert.Equal("el", SettingsManager.Get<string>(SettingsManager.Language));
        Assert.Equal("192.168.1.200", Subtitle(phone));
        var phoneId = SettingsManager.Get<string>(SettingsManager.PhoneID);
        Assert.True(Guid.TryParse(phoneId, out _));

        // the phone id is made once: a restart keeps it
        Phone.Start(data);
        // The second Phone.Start is a restart on the same folder; the PhoneID read afterwards must
        // match the GUID made on the first run.
        Assert.Equal(phoneId, SettingsManager.Get<string>(SettingsManager.PhoneID));
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public void Parameters_SavedFromLoginMenu_AreInForce_AndSurviveRestart()
    {
        var data = NewDataDir();
        var phone = Phone.Start(data);
        phone.Menu("menuParameters");
        Assert.IsType<ParametersActivity>(phone.Activity);
        // The spaces around the address and inside it are removed on save, as the subtitle check
        // below shows.
        phone.Type("txtIpAddress", " 127.0.0.1: 5080 ");
        // An empty terminal id is saved as 1, not as empty or 0.
        phone.Type("txtEftPosID", "");
        phone.Check("swLanguage", true);
        phone.Check("swNfcPayment", true);
        phone.Menu("action_save");

        // back on login: address shown, English applied, empty terminal id saved as 1
        Assert.IsType<LoginActivity>(Assert.Single(phone.Stack));
        Assert.Equal("127.0.0.1:5080", Subtitle(phone));
        Assert.Equal("Login", phone.Activity.Title);
        Assert.Equal(1, SettingsManager.Get<int>(SettingsManager.EftPosID));

        // A restart on the same folder: the English text and the saved fields show the parameters
        // were stored, not only kept in memory.
        phone = Phone.Start(data);
        Assert.Equal("127.0.0.1:5080", Subtitle(phone));
        Assert.Equal("Log in", phone.Find<Button>("btnLogin").Text);
        phone.Menu("Parameters");
        Assert.Equal("127.0.0.1:5080", phone.Find<EditText>("txtIpAddress").Text);
        Assert.Equal("1", phone.Find<EditText>("txtEftPosID").Text);
        Assert.True(phone.Find<CompoundButton>("swLanguage").Checked);
        Assert.True(phone.Find<CompoundButton>("swNfcPayment").Checked);
        Assert.False(phone.Find<CompoundButton>("swBasketOldStyle").Checked);

        // back without saving returns nothing to apply
        phone.Back();
        Assert.IsType<LoginActivity>(phone.Activity);
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public void About_OpensFromLoginMenu_ShowsVersions_UpReturns()
    {
        var phone = Phone.Start(NewDataDir());
        phone.Menu("menuAbout");

        var about = Assert.IsType<AboutActivity>(phone.Activity);
        Assert.Equal("Σχετικά", about.Title);
        var versions = phone.Find<TextView>("txtDotNetText");
        Assert.StartsWith("Version 5.89\r\n", versions.Text);
        Assert.Equal(0f, versions.TranslationY);

        phone.Menu("home");
        Assert.IsType<LoginActivity>(Assert.Single(phone.Stack));
    }

    [Fact]
    public void LogFile_ShowsTheErrorOfAFailedLogin_AndClearsIt()
    {
        var data = NewDataDir();
        var phone = Phone.Start(data);
        // Binding port 0 gets a free port from the OS; stopping the listener at once leaves
        // nothing on that port, so the login meets "Connection refused".
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        SetServer(phone, $"127.0.0.1:{port}");
        phone.Type("txtUsername", "maria");
        phone.Type("txtPassword", "1234");
        // Drains earlier events so the assertion below sees only the toasts from this login
        // attempt.
        phone.TakeEvents();

        phone.Tap("btnLogin");
        Assert.Equal(["toast: Σφάλμα επικοινωνίας με τον διακομιστή", "toast: Παρουσιάστηκε σφάλμα, δείτε το αρχείο καταγραφής"], phone.TakeEvents());
        Assert.Null(phone.Dialog);

        phone.Menu("menuLogFile");
        Assert.IsType<LogFileActivity>(phone.Activity);
        Assert.Contains($"LoginActivity: Connection refused (127.0.0.1:{port})", phone.Find<TextView>("LogFileData").Text);

        phone.Tap("btnClearLogs");
        // After clearing, the viewer shows "-" and Log.txt is deleted, not just emptied.
        Assert.Equal("-", phone.Find<TextView>("LogFileData").Text);
        Assert.False(File.Exists(Path.Combine(data, "files", "Log.txt")));
        Assert.Empty(phone.Crashes);
    }

    [Fact]
    public void SlidingPanelJavaNames_ResolveThrough002Registrations()
    {
        // The Java-to-managed lookup is checked once the platform has started. The same class is
        // looked up with both name forms: dotted, and slash-separated with "$" for the nested
        // PanelState.
        Phone.Start(NewDataDir());
        Assert.Equal(typeof(SOThree.SlidingUpPanelLib.SlidingUpPanelLayout),
            Java.Interop.TypeManager.GetJavaToManagedType("com.sothree.slidinguppanel.SlidingUpPanelLayout"));
        Assert.Equal(typeof(SOThree.SlidingUpPanelLib.SlidingUpPanelLayout.PanelState),
            Java.Interop.TypeManager.GetJavaToManagedType("com/sothree/slidinguppanel/SlidingUpPanelLayout$PanelState"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Login_FillsTheSavedUserAndPassword_OnlyWhenRemembered(bool remembered)
    {
        var data = NewDataDir();
        Phone.Start(data);
        // what a login saved (ApiLoginHelper.SaveLoginParameters)
        SettingsManager.Set("Username", "maria");
        SettingsManager.Set("Password", "1234");
        SettingsManager.Set("PasswordCbx", remembered);

        var phone = Phone.Start(data);
        Assert.Equal(remembered ? "maria" : "", phone.Find<EditText>("txtUsername").Text);
        Assert.Equal(remembered ? "1234" : "", phone.Find<EditText>("txtPassword").Text);
        // With PasswordCbx false the saved name and password stay stored but the fields start
        // empty.
        Assert.Equal(remembered, phone.Find<CompoundButton>("chkRememberPassword").Checked);
    }

    [Fact]
    public void BatterySwitch_OpensSystemSettings_AndShowsTheRealStateAgain()
    {
        var phone = Phone.Start(NewDataDir());
        phone.Menu("menuParameters");
        phone.TakeEvents();
        // Unchecking the switch only opens the system settings screen; since the system setting is
        // unchanged, the switch goes back to checked.
        phone.Check("swBatterySave", false);

        Assert.Contains("outside the app: android.settings.IGNORE_BATTERY_OPTIMIZATION_SETTINGS", phone.TakeEvents());
        Assert.True(phone.Find<CompoundButton>("swBatterySave").Checked);
    }
}
