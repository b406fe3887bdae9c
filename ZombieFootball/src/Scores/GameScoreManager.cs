/*
 * Gives the game one lazily created score manager that organizes scores through GameScoreOrganizer
 * and has both local and global score storage switched off. SetNewScore wraps a player's score in
 * a local GameHighscore stamped with the current time.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.Neutral.Scores;
using Quasar.Global;
using Quasar.Language;

namespace ZombieFootball.Scores
{
	class GameScoreManager : NeutralScoreManager<GameHighscore>
	{
		public const int HIGHSCORE_ID = 3;

		private static GameScoreManager instance;
		public static new GameScoreManager Instance
		{
			get
			{
				// Created on first access using HIGHSCORE_ID.
				if (instance == null)
					instance = new GameScoreManager(HIGHSCORE_ID);
				return instance;
			}
		}

		public new GameScoreOrganizer ScoreOrganizer
		{
			// The base organizer is the GameScoreOrganizer passed in the constructor, so this cast
			// succeeds.
			get { return base.ScoreOrganizer as GameScoreOrganizer; }
		}

		public void SetNewScore(PlayerIndex player, int level, long score)
		{
			SetNewScore(new GameHighscore(Player.GetPlayerName(player), DateTime.Now, score, true));
		}

		protected GameScoreManager(int leaderboardId)
			: base(new GameScoreOrganizer())
		{
			// Both storage flags are off, so scores are not kept in global or local storage.
			storeGlobalData = false;
			storeLocalData = false;
		}
	}
}
