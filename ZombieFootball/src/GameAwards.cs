/*
 * Holds the string keys of twenty game awards as constants, each value being its member name in
 * lowercase words joined by underscores.
 */
namespace ZombieFootball
{
	static class GameAwards
	{
		/// <summary>
		/// Being const, these strings are copied into callers at build time, so changing a value
		/// needs callers rebuilt.
		/// </summary>
		public const string
			PowerGreed = "power_greed",
			FirstTimer = "first_timer",
			FairPlay = "fair_play",
			MVP = "mvp",
			Rookie = "rookie",
			CallThemInfected = "call_them_infected",
			Gifted = "gifted",
			ScoreFrenzy = "score_frenzy",
			Flawless = "flawless",
			Natural = "natural",
			SlowAndSteady = "slow_and_steady",
			StandStill = "stand_still",
			Splode = "splode",
			Specialized = "specialized",
			ShopAddict = "shop_addict",
			WellDoneHero = "well_done_hero",
			WindowShopping = "window_shopping",
			SeasonedPlayer = "seasoned_player",
			Elite = "elite",
			PerfectAccuracy = "perfect_accuracy";
	}
}
