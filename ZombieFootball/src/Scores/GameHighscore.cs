/*
 * A highscore record that adds no data to NeutralHighscore: encoding defers wholly to the base,
 * decoding succeeds only if the base succeeds and at least two fields are present, and comparison
 * and equality handle null before passing to the base.
 */
using System;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.Neutral.Scores;
using Quasar.Language;
using Quasar.Global;
using System.Text;

namespace ZombieFootball.Scores
{
	class GameHighscore : NeutralHighscore, 
			IComparable<GameHighscore>, IEquatable<GameHighscore>,
			ISimpleHighscore
	{
		public GameHighscore() : base()
		{
		}

		public GameHighscore(string gamertag, DateTime when, long score, bool isLocal)
			: base(gamertag, score, when, isLocal)
		{
			
		}

		protected override void DoEncode(StringBuilder sb)
		{
			base.DoEncode(sb);
		}

		protected override bool DoDecode(string[] data)
		{
			bool baseDecoded = base.DoDecode(data);

			if (baseDecoded)
			{
				// Rejects data with fewer than two fields even when the base accepted it.
				if (data.Length >= 2)
				{
					return true;
				}
			}

			return false;
		}

		
		public int CompareTo(GameHighscore other)
		{
			// A null other makes this score sort first.
			if (other == null)
				return -1;

			return base.CompareTo(other);
		}

		public bool Equals(GameHighscore other)
		{
			if (other == null)
				return false;

			return base.Equals(other);
		}
	}
}
