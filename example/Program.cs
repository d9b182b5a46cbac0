// The start: builds the scene, starts the host, then reads the devices from standard input, a command a line.
using System;
using System.Globalization;

CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Example.Start();
Console.WriteLine("Ready. " + Example.Help);
string line;
while ((line = Console.ReadLine()) != null)
{
    try { Example.Do(line); }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine(Example.Help); }
}
