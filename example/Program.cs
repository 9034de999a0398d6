// The start: plays the card battle in the stand-in engine, one typed command a line.
using UnityEngine;

bool quit = false;
Application.quitting += () => quit = true;
System.Console.WriteLine("commands: click N, fight, clear, jeer, attack, random, next, last, restart, quit, wait S, show");
Game.Start();
string line;
while (!quit && (line = System.Console.ReadLine()) != null)
    Game.Run(line);
