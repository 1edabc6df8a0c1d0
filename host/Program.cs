/*
 * The start of the game on the engine stand-in: builds the scenes, loads the first (the loading screen), then runs the
 * commands read one a line from the file named as argument, else from standard input. The game's log is printed as it goes.
 */
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.Start();
        using (TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (!Commands.Execute(line)) break;
            }
        }
        return 0;
    }
}
