/*
 * Declares an empty helper class with no members or behavior.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using static Android.Provider.DocumentsContract;

namespace PelvaNo.Helpers
{
    public class SvgRenderHelper
    {
    }
}
