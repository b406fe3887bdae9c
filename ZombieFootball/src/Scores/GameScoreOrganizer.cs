using Quasar.GameUtils.Game;
using Quasar.GameUtils.Scores;
using Quasar.Language;
using Quasar.Global;
using Microsoft.Xna.Framework;

namespace ZombieFootball.Scores
{
	class GameScoreOrganizer : SimpleScoreOrganizer<GameHighscore>
	{

		/// <summary>
		/// Composes a message to be sent to friends.
		/// Gamer has achieved a new high score with the given score.
		/// </summary>
		/// <param name="highScore">The high score.</param>
		/// <param name="worldPosition">The world position of this high score.</param>
		/// <param name="isLocal">If true, translates to X achieved a new high score. | If false, translates to Your score was beaten by X. Get it back!</param>
		/// <returns>A string message saying that the specified gamer has achieved the specified score.</returns>
		public string NotifyMessage(GameHighscore highScore, uint worldPosition, bool isLocal)
		{
			if (highScore == null)
				return "";

			return "";
		}

		/// <summary>
		/// Notifies the scores to friends.
		/// </summary>
		public override void NotifyScores(PlayerIndex who)
		{
			// Sends the fixed localized SCORE_NOTIFY text on behalf of player who, whatever the
			// score.
			Quasar.GameUtils.Game.PlatformInterface.Instance.SendToFriends(who, LanguageManager.Texts["SCORE_NOTIFY"]);
		}
	}
}
