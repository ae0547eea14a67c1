/*
 * Shows a portrait-only screen that slides two text views up from below the screen. The second
 * view is filled with a change log kept in one constant, newest entry first. The action-bar up
 * arrow and the system back key both close the screen the same way: base back handling, then a
 * slide transition that enters from the left and leaves to the right. Any exception thrown while
 * building the screen is passed to CatchException.LogFile with the class's simple name instead of
 * escaping OnCreate.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using PelvaNo.Classes;

namespace PelvaNo.Activities
{
    /// <summary>
    /// Declaring Orientation and ScreenSize as handled configuration changes keeps Android from
    /// recreating the activity on those changes, so the slide-in animations do not replay.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class AboutActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
		/// <summary>
		/// The change log is a single compile-time string. Each entry has three parts in a fixed
		/// order: a version line, a description line, and a dashed separator, all joined with CRLF.
		/// A new version goes at the front in the same shape. The descriptions are shown exactly as
		/// written, not looked up from string resources.
		/// </summary>
		const string VersionText = "Version 5.89" 
			+ "\r\n" +
			"Αλλαγή των Apis σε όλες τις μεθόδους, προσθήκη επιλογής EftPosID"
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.88" 
			+ "\r\n" +
			"Αναβάθμιση όλων των πακέτων Android, αλλαγή της δομής για την επιλογή ζυγιζόμενου"
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.86" 
			+ "\r\n" +
			"Όλες οι ρουτίνες σε μία μέθοδο στα Login "
			+ "\r\n" + "----------" + "\r\n" +
			
			"Version 5.85" 
			+ "\r\n" +
			"Διόρθωση bug απαλοιφής ειδών κουζίνας απο το τραπέζι "
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.84" 
			+ "\r\n" +
			"Optimization "
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.83" 
			+ "\r\n" +
			"Optimization "
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.82" 
			+ "\r\n" +
			"Προσθήκη δυνατότητας αλλαγής χρώματος είδους "
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.81" 
			+ "\r\n" +
			"Αναβάθμιση σε Android 14, προσθήκη JsonSerializer "
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.80" 
			+ "\r\n" +
			"Προσθήκη bundle λοαγαριασμού"
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.79" 
			+ "\r\n" +
			"Προσθήκη επιλογής εμφάνισης συγκεκριμένων κατηγοριών καθώς και αιθουσών"
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.78" 
			+ "\r\n" +
			"Προσθήκη Ενεργ. μεταφοράς"
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.77" 
			+ "\r\n" +
			"Προσθήκη ExtrasNewMode"
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.76" 
			+ "\r\n" +
			"Προσθήκη εμφάνισης αποθέματος είδους δίπλα στο προιόν για ποσότητα μικρότερη του 50, διόρθωση στην μεταφορά τραπεζιού να φέρνει την default αίθουσα"
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.75" 
			+ "\r\n" +
			"Αλλαγή του τρόπου εμφάνισης των εξτρά"
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.74" 
			+ "\r\n" +
			"Διάφορες διορθώσεις"
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.73" 
			+ "\r\n" +
			"Update όλων των Libraries, προσθήκη προβολής των επιλεγμένων Εξτρά σαν υπότιτλο, αλλαγή χρώματος στο επιλεγμένα εξτρά, προσθήκη λειτουργίας επίδειξης"
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.72" 
			+ "\r\n" +
			"Update σε Android 13"
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.71" 
			+ "\r\n" +
			"Προσθήκη να φένεται το σύνολο του λογαριασμού στο Long Click του τραπεζιού"
			+ "\r\n" + "----------" + "\r\n" +

			"Version 5.70" 
			+ "\r\n" +
			"Διόρθωση bug γρήγορης επιλογής κερασμένου ή ακυρωμένου είδος"
			+ "\r\n"
			+ "----------" + "\r\n";
        
        protected override void OnCreate(Bundle savedInstanceState)

        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.PageAbout);
                // Enabling the up arrow makes a tap on it reach OnOptionsItemSelected with the id
                // Android.Resource.Id.Home.
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                Title = GetString(Resource.String.title_activity_About);
                var txtTitleText = FindViewById<AppCompatTextView>(Resource.Id.txtTitleText);
                // The view starts 1000 pixels below its laid-out position and is animated back to
                // 0, so it slides up and slows near the end. The change log view below takes 2000
                // ms instead of 1500, so it arrives after the title.
                txtTitleText.TranslationY = 1000;
                txtTitleText.Animate().TranslationY(0).SetInterpolator(new Android.Views.Animations.DecelerateInterpolator()).SetDuration(1500);

                var txtDotNetText = FindViewById<AppCompatTextView>(Resource.Id.txtDotNetText);
                txtDotNetText.TranslationY = 1000;
                txtDotNetText.Animate().TranslationY(0).SetInterpolator(new Android.Views.Animations.DecelerateInterpolator()).SetDuration(2000);
                txtDotNetText.Text = VersionText;

            }
            catch (System.Exception ex)
            {
                // The exception is logged and not rethrown, so a failure partway through leaves
                // the screen as far as it got.
                CatchException.LogFile(this.Class.SimpleName, ex);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Does the same as the OnBackPressed override below, then returns true so the base
                // class does not handle the Home item again.
                base.OnBackPressed();
                OverridePendingTransition(Resource.Animation.animation_enter_left_activity, Resource.Animation.animation_leave_right_activity);
                return true;
            }
            
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // The transition is set after the back call so that it applies to this activity
            // closing.
            OverridePendingTransition(Resource.Animation.animation_enter_left_activity, Resource.Animation.animation_leave_right_activity);
        }
    }
}
