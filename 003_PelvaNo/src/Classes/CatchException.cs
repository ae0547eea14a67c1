/*
 * Appends timestamped diagnostic entries to text files in the app's external files directory. One
 * method writes an activity name and an exception message to Log.txt. The other writes an activity
 * name and the used Java heap to UsedMemory.txt. Each call opens its file in append mode, writes a
 * block ending in a separator line and closes the file. Any exception raised while doing so is
 * swallowed.
 */
using Android.App;

namespace PelvaNo.Classes;

public class CatchException
{
    public static void LogFile(string activityName, Exception ex)
    {
        try
        {
            using var sw = new StreamWriter(Path.Combine(Application.Context.GetExternalFilesDir(null)!.AbsolutePath, "Log.txt"), true);
            sw.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
            sw.Write(activityName + ": ");
            sw.WriteLine(ex.Message);
            sw.WriteLine("=======================");
        }
        catch { }
    }
  
    public static void UsedMemory(string activityName)
    {
        try
        {
            using var sw = new StreamWriter(Path.Combine(Application.Context.GetExternalFilesDir(null)!.AbsolutePath, "UsedMemory.txt"), true);

            // Used heap is total minus free runtime memory, integer-divided into whole megabytes,
            // so 41,943,040 bytes gives 40 and any remainder is dropped.
            long usedMemory = (Java.Lang.Runtime.GetRuntime().TotalMemory() - Java.Lang.Runtime.GetRuntime().FreeMemory()) / 1048576L;

            // The label follows the date as written, outside the format string.
            sw.Write(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss - ") + activityName);
            sw.WriteLine("UsedMemory: " + usedMemory + "Mb");
            sw.WriteLine("=======================");
        }
        catch { }
    }
}
