using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic.Mode;

namespace ZombieFootball.Logic.Mode.Arcade
{
	/// <summary>
	/// Setup of an arcade game: its mode and players. GameManager.StartGame asks it for the
	/// persistent data, which then gives a new ArcadeGameData for each round.
	/// </summary>
	abstract class ArcadeGameConfig : BaseGameSetup<GameMode>
	{
		protected ArcadeGameConfig(GameMode gameMode, params PlayerIndex[] playerIndices)
			: base(gameMode, playerIndices)
		{
		}

		public override PersistentGameData CreatePersistentData()
		{
			return new ArcadePersistentGameData(this);
		}
	}
}
