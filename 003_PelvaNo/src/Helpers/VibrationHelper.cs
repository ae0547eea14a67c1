/*
 * Vibrates the device once for 10 milliseconds: Android 8.0 and later use a VibrationEffect at the
 * default amplitude, and earlier versions use the older duration-only call.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace PelvaNo.Helpers
{
    public class VibrationHelper
    {
        public static void Vibrate()
        {
            Vibrator vibrator = (Vibrator)Application.Context.GetSystemService(Context.VibratorService);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                vibrator.Vibrate(VibrationEffect.CreateOneShot(10, -1));
            }
            else
            {
                vibrator.Vibrate(10);
            }
        }
    }
}
