using System;
using System.IO;

// Starts the game on the engine stand-in and feeds it input lines from standard input or a file.
// Usage: Example [--save DIR] [INPUTFILE]   (save folder also from GAME_SAVE_DIR, default ./.save)
public static class Program
{
    public static int Main(string[] args)
    {
        string save = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
        string input = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--save" && i + 1 < args.Length) save = args[++i];
            else input = args[i];
        }
        if (string.IsNullOrEmpty(save)) save = "./.save";

        Session session = new Session(save);
        TextReader reader = input != null ? new StreamReader(input) : Console.In;
        string line;
        while (!session.Ended && (line = reader.ReadLine()) != null)
        {
            if (input != null && line.Trim().Length > 0) Console.WriteLine("> " + line.Trim());
            Console.Write(session.Run(line));
        }
        return 0;
    }
}
