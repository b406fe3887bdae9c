/*
 * Creates the XNA host game, initialises the Quasar platform interface with it, and runs
 * ZombieFootballGame.
 */
using Quasar;
using Quasar.Global;
using Quasar.GameUtils.Neutral.Game;
using ZombieFootball.Template;

namespace ZombieFootball
{
    static class Program
    {
		static void Main(string[] args)
		{
            XNAGame game = new SimpleXNAGame();
            NeutralPlatformInterface.Init(game, false, "", true);

            game.Run(new ZombieFootballGame());
		}
    }
}
