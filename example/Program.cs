// The example host: starts the game at its loading screen, then reads typed commands, one a line,
// each running a frame: key K, hold K, release K, click TEXT, type LABEL = TEXT, slide LABEL = N,
// mouse B X Y, send OBJECT METHOD TEXT, wait N, screen, quit.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Engine.LoadScene("Loading");
        string line;
        // The loop ends when ReadLine returns null at the end of input, the same way as a "quit"
        // line, so piped input with no "quit" still stops.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with '#' are skipped before the echo, so they print
            // nothing and advance no frame.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            if (line == "quit")
            {
                break;
            }
            // Any exception from a command, such as a bad number, an unknown key name or a missing
            // " =", is printed after "? " and the loop goes on. Engine.Frame sits after the switch
            // in Run, so a failed command advances no frame.
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("? " + e.Message);
            }
        }
    }

    private static void Run(string line)
    {
        // The verb is the text before the first space, and the rest is the trimmed remainder:
        // "type Name = Bob" gives verb "type" and rest "Name = Bob".
        int space = line.IndexOf(' ');
        string verb = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
        // Every command advances one frame unless "wait N" sets the count; "screen" also advances
        // one frame before printing.
        int frames = 1;
        switch (verb)
        {
            case "key":
                Engine.Tap(Key(rest));
                break;
            case "hold":
                Engine.KeyDown(Key(rest));
                break;
            case "release":
                Engine.KeyUp(Key(rest));
                break;
            case "click":
                Engine.Click(rest);
                break;
            case "type":
                Engine.Type(Before(rest), After(rest));
                break;
            case "slide":
                Engine.Slide(Before(rest), float.Parse(After(rest), CultureInfo.InvariantCulture));
                break;
            case "mouse":
                // The split is on single spaces, so "mouse 0  5 6" gives an empty entry at index 1
                // and float.Parse throws. X and Y are parsed with the invariant culture, so "1.5"
                // works in any locale; Z is always 0.
                string[] mouse = rest.Split(' ');
                Engine.MouseDown(int.Parse(mouse[0]), new Vector3(float.Parse(mouse[1], CultureInfo.InvariantCulture), float.Parse(mouse[2], CultureInfo.InvariantCulture), 0));
                break;
            case "send":
                // The split stops at three parts so the message text keeps its spaces: "send Door
                // Open now please" gives "Door", "Open" and "now please". With no text,
                // SendMessage gets null.
                string[] send = rest.Split(new char[] { ' ' }, 3);
                GameObject.Find(send[0]).SendMessage(send[1], send.Length > 2 ? send[2] : null);
                break;
            case "wait":
                frames = int.Parse(rest);
                break;
            case "screen":
                break;
            default:
                throw new ArgumentException("unknown command: " + verb);
        }
        Engine.Frame(frames);
        if (verb == "screen")
        {
            foreach (string shown in Engine.Screen)
            {
                Console.WriteLine("  " + shown);
            }
        }
    }

    private static KeyCode Key(string name)
    {
        // The parse ignores case, so "space" and "Space" both give KeyCode.Space.
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    private static string Before(string text)
    {
        // The label is everything before the first " =", trimmed. If the text has no " =", IndexOf
        // gives -1, Substring throws, and Main reports the error.
        return text.Substring(0, text.IndexOf(" =")).Trim();
    }

    private static string After(string text)
    {
        // Skips the " =" and then at most one space: "Name = Bob" gives "Bob", "Name =  Bob" gives
        // " Bob", and "Name =" gives an empty value.
        string value = text.Substring(text.IndexOf(" =") + 2);
        return value.StartsWith(" ") ? value.Substring(1) : value;
    }
}
