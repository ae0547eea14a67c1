/*
 * Shows short toasts through one shared Toast and cancels the previous one first, so only the
 * latest message is on screen; an optional color renders the message bold in that color through
 * HTML.
 */
using Android.Content;
using Android.Widget;
using AndroidX.Core.Text;

namespace PelvaNo.Helpers
{
    public class ToastHelper
    {
        private static Toast _toast;

        public static void Show(Context context, string message, string color = "")
        {
            _toast?.Cancel();


            if (color != "")
            {
                _toast = Toast.MakeText(context, HtmlCompat.FromHtml($"<font color={color}><b>{message}</b></font>", HtmlCompat.FromHtmlModeLegacy),
                                        ToastLength.Short);
            }
            else
            {
                _toast = Toast.MakeText(context, message, ToastLength.Short);
            }

            _toast.Show();
        }

        public static void Hide()
        {
            _toast?.Cancel();
        }
    }
}
