// The example host (the start): runs the game scripts about 30 frames a second in real time
// and reads commands from standard input: show, click PATH, type PATH TEXT,
// call PATH METHOD [ARG], wait SECONDS, quit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Arguments are read in name-value pairs, so a trailing name with no value is skipped. Any
    /// other name ends the program with exit code 2 before anything is set up.
    /// </summary>
    public static int Main(string[] args)
    {
        string server = "127.0.0.1:8888";
        string persistent = Path.Combine(Path.GetTempPath(), "game-player");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--server") server = args[i + 1];
            else if (args[i] == "--persistent") persistent = args[i + 1];
            else { Console.Error.WriteLine("unknown setting " + args[i]); return 2; }
        }
        string src = FindSrc();
        int colon = server.LastIndexOf(':');
        // Logging stays quiet unless PLAYER_LOG exists in the environment, whatever its value.
        UnityEngine.Debug.quiet = Environment.GetEnvironmentVariable("PLAYER_LOG") == null;
        // Setup registers the scenes and sets the data paths, so it has to run before
        // LoadScene(0).
        Scenes.Setup(src, persistent, server.Substring(0, colon), int.Parse(server.Substring(colon + 1)));
        Engine.LoadScene(0);

        BlockingCollection<string> input = new BlockingCollection<string>();
        // Console reads block, so they run on their own thread and feed a thread-safe queue that
        // the frame loop polls. At end of input, CompleteAdding lets the loop see that no more
        // commands will come.
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) input.Add(line);
            input.CompleteAdding();
        });
        // As a background thread, the reader does not keep the process alive after Main returns.
        reader.IsBackground = true;
        reader.Start();

        const float step = 1f / 30;
        Stopwatch clock = Stopwatch.StartNew();
        double waitUntil = 0;
        long frames = 0;
        while (true)
        {
            Engine.Frame(step);
            frames++;
            // Frame n is due at n/30 seconds from the start. For example, after frame 30 the
            // target is 1.0 s; if 0.8 s have passed, the loop sleeps 0.2 s. A late frame gets no
            // sleep, so the loop catches up.
            double next = frames * step;
            double ahead = next - clock.Elapsed.TotalSeconds;
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
            // During a wait, frames keep running but no commands are taken.
            if (clock.Elapsed.TotalSeconds < waitUntil) continue;
            // All queued commands run in the same frame until one asks to wait. The wait stops
            // draining, so later commands run only after the wait ends.
            while (input.TryTake(out string line))
            {
                double wait = Run(line);
                if (wait < 0) { Engine.Quit(); return 0; }
                if (wait > 0) { waitUntil = clock.Elapsed.TotalSeconds + wait; break; }
            }
            // IsCompleted is true only once input has ended and the queue is empty, so the program
            // quits after the last command and any wait it set.
            if (input.IsCompleted && clock.Elapsed.TotalSeconds >= waitUntil) { Engine.Quit(); return 0; }
        }
    }

    /// <summary>Runs one command; returns seconds to wait, or -1 to quit.</summary>
    static double Run(string line)
    {
        // A blank line is skipped silently; other lines are echoed before they run.
        List<string> w = Words(line);
        if (w.Count == 0) return 0;
        Console.WriteLine("> " + line);
        try
        {
            switch (w[0])
            {
                case "show": Console.Write(Driver.Show()); break;
                case "click": Driver.Click(w[1]); break;
                // The text is the remaining words joined by single spaces, so a run of spaces
                // survives only inside quotes.
                case "type": Driver.Type(w[1], w.Count > 2 ? string.Join(" ", w.GetRange(2, w.Count - 2)) : ""); break;
                case "call": Driver.Call(w[1], w[2], w.Count > 3 ? Arg(w[3]) : null); break;
                // The invariant culture makes "0.5" parse the same in every locale.
                case "wait": return double.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture);
                case "quit": return -1;
                default: Console.WriteLine("error: unknown command " + w[0]); break;
            }
        }
        catch (Exception e)
        {
            // Indexing past the end of the word list throws ArgumentOutOfRangeException, which is
            // reported as a missing argument.
            Console.WriteLine("error: " + (e is ArgumentOutOfRangeException ? "missing argument" : e.Message));
        }
        return 0;
    }

    static object Arg(string s)
    {
        // Bool is tried before int. For example, "true" gives a bool, "42" gives an int and "abc"
        // stays a string.
        if (bool.TryParse(s, out bool b)) return b;
        if (int.TryParse(s, out int i)) return i;
        return s;
    }

    static List<string> Words(string line)
    {
        List<string> words = new List<string>();
        int p = 0;
        while (p < line.Length)
        {
            if (char.IsWhiteSpace(line[p])) { p++; continue; }
            int end;
            // A word that starts with a double quote runs to the next quote, and the quotes are
            // dropped. If no closing quote follows, the word takes the rest of the line. A quote
            // inside an unquoted word stays in it.
            if (line[p] == '"') { end = line.IndexOf('"', p + 1); if (end < 0) end = line.Length; words.Add(line.Substring(p + 1, end - p - 1)); p = end + 1; }
            else { end = p; while (end < line.Length && !char.IsWhiteSpace(line[end])) end++; words.Add(line.Substring(p, end - p)); p = end; }
        }
        return words;
    }

    static string FindSrc()
    {
        // The search walks up from the executable's folder to the first folder holding
        // src/Game.csproj. If none is found, it falls back to src under the working directory.
        for (string d = AppContext.BaseDirectory; d != null; d = Path.GetDirectoryName(d))
            if (File.Exists(Path.Combine(d, "src", "Game.csproj"))) return Path.Combine(d, "src");
        return Path.GetFullPath("src");
    }
}
