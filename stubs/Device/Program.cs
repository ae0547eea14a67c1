// Stand-in for the phone itself: starts the app from its launcher and reads one command a line
// from standard input (DESIGN.md "The device"); after each command prints what the phone shows.
// Data folder (preferences, files, $HOME with the SQLite database): --data <dir>, else
// $PELVANO_DATA, else ~/.pelvano-device; the same folder on the next start keeps them.
using StandIn;

var data = args.Length > 1 && args[0] == "--data" ? args[1]
    : Environment.GetEnvironmentVariable("PELVANO_DATA")
    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".pelvano-device");
Console.OutputEncoding = System.Text.Encoding.UTF8;
Console.WriteLine($"(data folder {Path.GetFullPath(data)})");
var phone = Phone.Start(data);
Console.Write(phone.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim().Length == 0 || line.TrimStart().StartsWith('#')) continue;
    Console.WriteLine("> " + line.Trim());
    Console.Write(phone.Run(line));
}
