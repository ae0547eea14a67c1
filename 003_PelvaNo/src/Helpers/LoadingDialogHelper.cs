using Android.Content;
using AndroidX.AppCompat.App;
using Google.Android.Material.Dialog;

namespace PelvaNo.Helpers
{
    /// <summary>
    /// Keeps a single full-screen overlay for the whole app; further Show calls while one is up do
    /// nothing.
    /// </summary>
    public class LoadingDialogHelper
    {
        private static AppCompatDialog? _dialog;

        public static void Show(Context context)
        {
            if (_dialog is null)
            {
                using AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(context, Resource.Style.FullScreenDialog);

                builder.SetView(Resource.Layout.fragment_loader_full_screen);
                _dialog = builder.Create();
                _dialog.Window.SetGravity(Android.Views.GravityFlags.Bottom);
                // Not cancelable, so a back press cannot dismiss it while a request is running.
                _dialog.SetCancelable(false);
                _dialog.Show();
            }
        }

        public static void Hide()
        {
            // An overlay that is no longer showing (its screen was closed) is released too, so the
            // next Show builds a new one.
            if (_dialog is not null)
            {
                _dialog.Dismiss();
                _dialog.Dispose();
                _dialog = null;
            }
        }
    }
}
