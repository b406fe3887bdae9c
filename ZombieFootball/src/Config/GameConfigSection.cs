/*
 * Persists the HUD tip index as an int named "Next_Tip" (default 0) in a "Game" section, copying
 * it from TipItem.NextTip in Gather and back into TipItem.NextTip in Apply after the base Apply
 * has run.
 */
using Quasar.GameUtils.Config;

namespace ZombieFootball.Config
{
	public class GameConfigSection : ConfigSection
	{
		private const string GAME = "Game";

		private const string NEXT_TIP = "Next_Tip";

		public GameConfigSection()
			: base(GAME)
		{
			AddItem(ConfigParameter.CreateIntParameter(NEXT_TIP, 0));
		}

		protected override void Gather()
		{
			GetItem<int>(NEXT_TIP).Value = ZombieFootball.Items.Game.HUD.TipItem.NextTip;
		}

		public override void Apply()
		{
			base.Apply();
			ZombieFootball.Items.Game.HUD.TipItem.NextTip = GetItem<int>(NEXT_TIP).Value;
		}
	}
}
