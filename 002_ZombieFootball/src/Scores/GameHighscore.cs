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

		public GameHighscore(string gamertag, DateTime when, long score, bool IsLocal)
			: base(gamertag, score, when, IsLocal)
		{
			
		}

		protected override void DoEncode(StringBuilder sb)
		{
			base.DoEncode(sb);
		}

		protected override bool DoDecode(string[] data)
		{
			bool toRet = base.DoDecode(data);

			if (toRet)
			{
				// Decoding succeeds only when the base decode succeeds and at least two fields are
				// present.
				int i = 2;
				if (data.Length >= i)
				{
					return true;
				}
			}

			return false;
		}

		
		public int CompareTo(GameHighscore ghs)
		{
			// A null other compares as -1, so this score orders before it.
			if (ghs == null)
				return -1;

			return base.CompareTo(ghs);
		}

		public bool Equals(GameHighscore whs)
		{
			if (whs == null)
				return false;

			return base.Equals(whs);
		}
	}
}
