using System;

/// <summary>
/// Starts the game on the stand-ins and plays typed commands from standard input, one a line.
/// The optional argument is the data folder.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host.Start(args.Length > 0 ? args[0] : null);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit")
            {
                break;
            }
            Console.Write(Host.Do(line));
        }
        Host.Do("quit");
    }
}
