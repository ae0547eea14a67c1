/*
 * Serves as the app's launch screen: it plays a Lottie animation while it prepares the SQLite
 * provider and clears the image cache. The version text slides in from the right at the same time.
 * When the animation ends, AnimationListener writes default preferences on the first run, sets day
 * or night mode from the stored flag, and opens LoginActivity while closing this screen.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Com.Airbnb.Lottie;
using FFImageLoading;
using FFImageLoading.Cache;
using SQLitePCL;
using System;
using PelvaNo.Classes;

namespace PelvaNo.Activities_Optimized
{
    [Activity(MainLauncher = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/AppTheme.NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class StartingImageActivity : Android.App.Activity
    {
        private LottieAnimationView _animationView;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Releases the animation view when the activity is destroyed; the null check covers an
            // OnCreate that failed before the view was found.
            _animationView?.Dispose();
            _animationView = null;
        }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                SetContentView(Resource.Layout.ActivityStartingImage);

                _animationView = FindViewById<LottieAnimationView>(Resource.Id.animation_view);

                // The listener keeps this activity so it can start the login screen from it once
                // the animation finishes.
                _animationView.AddAnimatorListener(new AnimationListener(this));

                AppCompatTextView txvVersion = FindViewById<AppCompatTextView>(Resource.Id.txvVersion);

                // Sets up the SQLite native provider once at launch, before any database use later
                // in the app.
                SQLitePCL.Batteries_V2.Init();
                try
                {
                    ImageService.Instance.Initialize();
                    // Wait blocks the UI thread until every image cache layer is cleared, and
                    // failures from either call are ignored so startup goes on.
                    ImageService.Instance.InvalidateCacheAsync(CacheType.All).Wait();
                }
                catch 
                {
                }
                txvVersion.Text = "Powered by torveVan Version 6.01";

                txvVersion.TranslationX = 1000f; // όρισε αρχικά να είναι εκτός της οθόνης
                // Slides the text leftward into place, slowing as it arrives.
                txvVersion.Animate().TranslationX(0f) // να έρθει πίσω στην προηγούμενο θέση ανάμεσα σε 1,5 δευτερόλεπτα
                    .SetInterpolator(new DecelerateInterpolator()).SetDuration(1500);
            }
            catch (Exception ex)
            {
                CatchException.LogFile(this.Class.SimpleName, ex);
                // The error message is also shown to the user as a toast after being logged.
                Helpers.ToastHelper.Show(this, ex.Message, "");
            }

        }
    }

    // -----------------------------------------------------------
    public class AnimationListener : Java.Lang.Object, global::Android.Animation.Animator.IAnimatorListener
    {
        /// <summary>
        /// The splash activity that is used to start the next screen and close the task.
        /// </summary>
        private readonly StartingImageActivity _startingImage;

        public AnimationListener(StartingImageActivity startingImage)
        {
            _startingImage = startingImage;
        }
        public void OnAnimationRepeat(Animator animation)
        {
        }

        public void OnAnimationStart(Animator animation)
        {
        }

        public void OnAnimationCancel(Animator animation)
        {
        }

        public void OnAnimationEnd(Animator animation)
        {
            using (var pref = Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private))
            using (var prefEditor = pref.Edit())
            {
                // 1η φορά ορίζει default τιμές
                if (!pref.GetBoolean("Activated", false))
                {
                    prefEditor.PutBoolean("Activated", true);
                    prefEditor.PutString("Language", "el"); // el or en
                    prefEditor.PutString("IpAddress", "192.168.1.200");
                    prefEditor.PutInt("CatalogID", 0);
                    prefEditor.PutString("PhoneID", Guid.NewGuid().ToString());
                    prefEditor.Apply();
                }

                // A missing DarkMode value counts as false and gives the day theme.
                if (pref.GetBoolean("DarkMode", false))
                {
                    AndroidX.AppCompat.App.AppCompatDelegate.DefaultNightMode = AndroidX.AppCompat.App.AppCompatDelegate.ModeNightYes;
                }
                else
                {
                    AndroidX.AppCompat.App.AppCompatDelegate.DefaultNightMode = AndroidX.AppCompat.App.AppCompatDelegate.ModeNightNo;
                }
            }

            _startingImage.StartActivity(typeof(LoginActivity));
            // FinishAffinity closes this activity and any below it in the task, so back from the
            // login screen does not return to the splash.
            _startingImage.FinishAffinity();
        }
    }
}
