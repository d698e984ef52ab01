using System;
using UnityEngine;

// The host's part: builds the scene, runs the first frame, shows the screen, then runs one command a
// line from standard input (see the README). Piped input is echoed so the output reads as a session.
Session session = new Session(Console.Out);
Player.RunFrame();
session.run("show");
string line;
while ((line = Console.ReadLine()) != null)
{
    if (Console.IsInputRedirected && line.Trim() != "" && !line.StartsWith("#"))
    {
        Console.WriteLine("> " + line);
    }
    try
    {
        session.run(line);
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + (e.InnerException ?? e).Message);
    }
}
