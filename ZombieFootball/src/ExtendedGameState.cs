namespace ZombieFootball
{
	/**
	 * Contém a lista dos novos estados do jogo
	 */
	static class ExtendedGameState
	{
		/// <summary>
		/// Values start at 10, presumably above the template's base game states.
		/// </summary>
		public const int
		Playing = 10,
		Loading = 11,
		Settings = 12,
		Extras = 13,
		HighScores = 14,
		Shop = 15,
		Graphics = 16;
	}
}
