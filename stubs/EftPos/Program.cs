// Stand-in program for the EFT-POS terminal, cash registers and payment providers (EftPosStandIn.cs):
//   dotnet run --project stubs/EftPos -- [terminalPort=5091] [registerPort=5092] [httpPort=5093]
//       [--table NAME=TOTAL ...] [--decline CODE] [--install SESSIONKEY=APIKEY]
// then, one a line on standard input:  table NAME TOTAL|-   decline CODE|off   install SESSIONKEY APIKEY
using System.Globalization;
using Stubs.EftPos;

var ports = args.TakeWhile(a => !a.StartsWith("--")).Select(int.Parse).Concat([5091, 5092, 5093]).ToArray();
await using var standIn = await EftPosStandIn.StartAsync(ports[0], ports[1], ports[2]);
for (var i = 0; i < args.Length - 1; i++)
    Command(args[i].TrimStart('-') + " " + args[i + 1].Replace('=', ' '));
Console.WriteLine($"EFT-POS stand-in on 127.0.0.1: terminal {standIn.TerminalPort} (TID {standIn.Tid}), cash register {standIn.RegisterPort} (ECR {standIn.EcrId}), HTTP {standIn.HttpPort}");

string line;
while ((line = Console.ReadLine()) != null)
    Command(line);
await Task.Delay(Timeout.Infinite);

void Command(string line)
{
    var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (w.Length == 3 && w[0] == "table")
        standIn.SetTable(w[1], w[2] == "-" ? null : decimal.Parse(w[2], CultureInfo.InvariantCulture));
    else if (w.Length == 2 && w[0] == "decline")
        standIn.Decline = w[1] == "off" ? null : w[1];
    else if (w.Length == 3 && w[0] == "install")
        standIn.Install(w[1], w[2]);
    else
        return;
    Console.WriteLine("ok: " + line);
}
