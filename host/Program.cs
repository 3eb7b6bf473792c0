// The start: does the engine player's part. Loads Resources/main.prefab, runs frames at 1/30 s and
// reads commands from standard input, one a line:
//   click NAME | press NAME | release NAME | key escape | wait SECONDS | screen | quit
using System;
using System.Globalization;
using UnityEngine;

internal static class Program
{
    private const float FrameTime = 1f / 30;

    private static void Main()
    {
        EnginePlayer.Load("main");
        EnginePlayer.Frame(FrameTime);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            // The command is the trimmed line up to its first space, and the argument is the rest,
            // trimmed again: "  wait  1.5 " gives "wait" and "1.5".
            var space = line.Trim().IndexOf(' ');
            var command = space < 0 ? line.Trim() : line.Trim().Substring(0, space);
            var arg = space < 0 ? string.Empty : line.Trim().Substring(space + 1).Trim();
            try
            {
                switch (command)
                {
                    case "click": EnginePlayer.Click(arg); break;
                    case "press": EnginePlayer.Press(arg); break;
                    case "release": EnginePlayer.Release(arg); break;
                    // The key name is matched to KeyCode without regard to case, so "escape" gives
                    // KeyCode.Escape; an unknown name throws and prints an ERROR line.
                    case "key": EnginePlayer.ReleaseKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
                    case "wait": EnginePlayer.Run(float.Parse(arg, CultureInfo.InvariantCulture), FrameTime); continue;
                    case "screen": Console.Write(EnginePlayer.Screen()); continue;
                    case "quit": Application.quitRequested = true; continue;
                    case "": continue;
                    default: Console.WriteLine("unknown command: " + command); continue;
                }
                // Only click, press, release and key reach this frame; the other commands continue
                // past it, and wait advances time through Run itself.
                EnginePlayer.Frame(FrameTime);
            }
            catch (Exception e)
            {
                // A failed command prints its message and skips its frame, and reading goes on.
                Console.WriteLine("ERROR: " + e.Message);
            }
        }
        // The last screen is printed whether the input ran out or quit was given.
        Console.Write(EnginePlayer.Screen());
    }
}
