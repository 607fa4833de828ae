// The start: `dotnet run --project host [commands.txt]`. Opens the main menu, then runs one command a
// line from standard input (or the file) and prints what the game printed, until `quit`, the end of
// the input or Application.Quit. Saves go to $GAME_SAVE_DIR, else ./save; $GAME_SEED seeds Random.
using System;
using System.IO;
using StandIn;

static class Program
{
    static void Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        bool echo = args.Length > 0 || Console.IsInputRedirected;
        string seed = Environment.GetEnvironmentVariable("GAME_SEED");
        string saveDir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
        GameHost host = new GameHost(string.IsNullOrEmpty(seed) ? Environment.TickCount : int.Parse(seed), string.IsNullOrEmpty(saveDir) ? "save" : saveDir);
        Console.Write(host.Start());
        string line;
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            if (line.Trim() == "") continue;
            if (echo) Console.WriteLine("> " + line);
            if (line.Trim() == "quit") break;
            Console.Write(host.Do(line));
        }
    }
}
