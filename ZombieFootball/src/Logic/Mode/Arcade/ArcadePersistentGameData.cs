/*
 * Arcade persistent game data built on the generic simple persistent data with an arcade config,
 * whose only added behaviour is making a fresh arcade round object.
 */
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Logic;
using Quasar.Global;
using Quasar;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Awards;
using Quasar.Input;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Storage;
using Quasar.GameUtils.Audio;
using Quasar.GUI;
using Quasar.GameUtils;
using Quasar.Language;

namespace ZombieFootball.Logic.Mode.Arcade
{
	class ArcadePersistentGameData : SimplePersistentGameData<ArcadeGameConfig>
    {
        public ArcadePersistentGameData(ArcadeGameConfig config)
            : base(config)
        {
        }

        /// <summary>
        /// Each round gets a new ArcadeGameData that is handed this persistent object.
        /// </summary>
        protected override GameData DoPrepareNextRound()
        {
            return new ArcadeGameData(this);
        }
    }
}
