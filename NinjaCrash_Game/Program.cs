using System;
using NinjaCrash.Stubs;

namespace NinjaCrash.Game
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            try
            {
                LaunchParameters.Initialize(new CommandLineArguments(args));
            }
            catch (CommandLineArgumentsException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            using (var game = new NCGame())
            {
                game.Components.Add(new VirtualGamePads(game));
                game.Run();
            }
            return 0;
        }
    }
}
