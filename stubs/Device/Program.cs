// Stand-in for the phone and its screen: the program's start. It starts the app as a phone does and takes one action a
// line from standard input, printing the screen after each.
using System;
using WarehouseDevice;

var phone = new Phone();
Console.WriteLine(phone.Start());
End();
string line;
while (!phone.IsClosed && (line = Console.ReadLine()) != null)
{
    var words = line.Trim().Split(' ', 2);
    var rest = words.Length > 1 ? words[1].Trim() : "";
    if (words[0].Length == 0)
    {
        continue;
    }
    if (Console.IsInputRedirected)
    {
        Console.WriteLine();
        Console.WriteLine("> " + line.Trim());
    }
    try
    {
        Console.WriteLine(words[0].ToLowerInvariant() switch
        {
            "tap" => phone.Tap(rest),
            "type" => Type(rest),
            "scan" => phone.Scan(rest),
            "back" => phone.Back(),
            "yes" => phone.Answer(true),
            "no" => phone.Answer(false),
            "refresh" => phone.Refresh(),
            "pause" => phone.Pause(),
            "resume" => phone.Resume(),
            "show" => phone.Show(),
            "quit" => null,
            _ => throw new InvalidOperationException("Actions: tap <text|name|row>, type <name> <text>, scan <code>, back, yes, no, refresh, pause, resume, show, quit.")
        } ?? "");
        if (words[0] == "quit")
        {
            break;
        }
    }
    catch (Exception e)
    {
        Console.WriteLine("! " + e.Message);
    }
    End();
}
phone.Stop();

// A script reading the screens (piped input) finds the end of each one at a form feed.
void End()
{
    if (Console.IsInputRedirected)
    {
        Console.WriteLine("\f");
    }
}

// type <name> <text>, or type "<name with spaces>" <text>
string Type(string rest)
{
    var quoted = rest.StartsWith('"') ? rest.IndexOf('"', 1) : -1;
    var split = quoted > 0 ? quoted + 1 : rest.IndexOf(' ') < 0 ? rest.Length : rest.IndexOf(' ');
    return phone.Type(rest.Substring(0, split).Trim('"'), rest.Substring(split).Trim());
}
