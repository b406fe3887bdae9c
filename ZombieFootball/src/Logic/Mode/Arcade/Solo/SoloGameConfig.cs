using Microsoft.Xna.Framework;

namespace ZombieFootball.Logic.Mode.Arcade.Solo
{
	/// <summary>
	/// An arcade game for one player: the one who pressed Play.
	/// </summary>
	class SoloGameConfig : ArcadeGameConfig
	{
		public SoloGameConfig(PlayerIndex whoPressed)
			: base(GameMode.ArcadeSolo, whoPressed)
		{
		}

		public PlayerIndex PlayerIndex
		{
			get
			{
				return PlayerIndices[0];
			}
		}
	}
}
