using System;
using Example;

// Starts the game (optionally `-- --seed N`) and reads commands from standard input, one a line.
int? seed = null;
int at = Array.IndexOf(args, "--seed");
if (at >= 0 && at + 1 < args.Length) seed = int.Parse(args[at + 1]);

var game = new Game(seed);
Console.Write(game.Screen());
string line;
while (!game.Quit && (line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    Console.Write(game.Do(line));
}
