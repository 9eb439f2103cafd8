// The console start: plays the Unity player. Usage: Host [--os Windows|Mac|Linux] [--data DIR] [SceneName]
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = "Title", os = "Windows", data = null;
            // The loop reads each flag's value only when another argument follows it. Any other
            // argument, including a trailing flag, becomes the scene name, so the last bare
            // argument wins. For example, "--os Mac Room" gives os Mac and scene Room.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--os" && i + 1 < args.Length) os = args[++i];
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else scene = args[i];
            }
            Player.Boot(scene, os, data);
            string line;
            // Reading stops at the end of input or once the player reports it has ended.
            while (!Player.Ended && (line = Console.ReadLine()) != null)
            {
                // A failing command prints "! " and its message, and the loop goes on to the next
                // line.
                try { Player.Do(line); }
                catch (Exception e) { Console.WriteLine("! " + e.Message); }
            }
            // Quit is skipped if the player already ended during a command.
            if (!Player.Ended) Player.Quit();
            return 0;
        }
    }
}
