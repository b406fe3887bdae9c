namespace ZombieFootball
{
	/// <summary>
	/// Section ids of the menus, by the names ZombieFootballGame.GetSection uses. One set of values
	/// with ExtendedGameState: Credits and OtherGames are the only ids it has no name for.
	/// </summary>
	static class MenuSectionIds
	{
		public const int
		Main = 0,
		Loading = ExtendedGameState.Loading,
		Settings = ExtendedGameState.Settings,
		Scores = ExtendedGameState.HighScores,
		Extras = ExtendedGameState.Extras,
		Shop = ExtendedGameState.Shop,
		Credits = 17,
		OtherGames = 18;
	}

	/// <summary>
	/// The same section ids, under the names the Extras and Loading sections use.
	/// </summary>
	enum StageSectionId
	{
		LoadingArcadeStage = MenuSectionIds.Loading,
		SettingsSection = MenuSectionIds.Settings,
		ExtrasSection = MenuSectionIds.Extras,
		HighScoresSection = MenuSectionIds.Scores,
		CreditsSection = MenuSectionIds.Credits
	}

	/// <summary>
	/// Rich presence modes, cast to GamerPresenceMode by the sections that set them.
	/// </summary>
	enum PresenceModes
	{
		Arcade_Solo,
		Arcade_Store
	}
}
