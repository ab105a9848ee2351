// The phone stand-in: it starts the real App, shows the current page as text and takes typed
// touches, one a line, from standard input. See Phone.cs for the touches.
using NorraRia.Phone;

var phone = Phone.Start();
Console.Write(phone.Screen());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (string.IsNullOrWhiteSpace(line) || line.TrimStart().StartsWith("#"))
        continue;
    Console.WriteLine($"> {line}");
    Console.Write(phone.Do(line));
}
