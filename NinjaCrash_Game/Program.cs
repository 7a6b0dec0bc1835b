/*
 * Parses the command line into launch parameters, builds the game, adds keyboard-driven virtual
 * gamepads, runs it and returns 0; only a CommandLineArgumentsException thrown during setup is
 * caught, printed to standard error and turned into exit code 1.
 */
using System;
using NinjaCrash.Stubs;

namespace NinjaCrash.Game
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            NCGame game;
            try
            {
                LaunchParameters.Initialize(new CommandLineArguments(args));
                game = new NCGame();
            }
            catch (CommandLineArgumentsException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            using (game)
            {
                game.Components.Add(new VirtualGamePads(game));
                game.Run();
            }
            return 0;
        }
    }
}
