using Quasar.GameUtils.Logic.Mode;
using ZombieFootball.Logic.Goal;
using Quasar.GameUtils.Logic;
using Quasar.Global;
using Quasar;
using Quasar.GameUtils.Online;
using Quasar.GameUtils.Statistics;
using Quasar.GameUtils.Leaderboard;
using Quasar.GameUtils.Player;
using Quasar.Sids;
using Quasar.GameUtils.Sids;
using Quasar.Sids.Tasks;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Controllers;
using Quasar.Input;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Storage;
using Quasar.GameUtils.Audio;
using Quasar.Dependencies.System.Core;
using QuasarGameUtils.XboxLive.Arcade;
using QuasarGameUtils.TrophySystem;
using Quasar.GUI;
using Quasar.GameUtils;
using ZombieFootball.GUI;
using Quasar.Language;

namespace ZombieFootball.Logic.Mode.Arcade
{
	/// <summary>
	/// Arcade data that lasts across rounds; each new round gets fresh per-round ArcadeGameData
	/// tied back to this object.
	/// </summary>
	class ArcadePersistentGameData : SimplePersistentGameData<ArcadeGameConfig>
    {
        public ArcadePersistentGameData(ArcadeGameConfig config)
            : base(config)
        {
        }

        /// <summary>
        /// Called once per round; returns a new instance every time, so no round state is carried
        /// over through this method.
        /// </summary>
        protected override GameData DoPrepareNextRound()
        {
            return new ArcadeGameData(this);
        }
    }
}
