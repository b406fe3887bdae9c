using Quasar.GameUtils.Logic.Mode;
using Microsoft.Xna.Framework;

namespace ZombieFootball.Logic
{
    /// <summary>
    /// Lazily created single loader; each LoadStage call builds a new Stage for the player index
    /// stored in the static field.
    /// </summary>
    class StageLoader : IStageLoader
    {
        static private StageLoader instance = null;
        static PlayerIndex playerIndex;

        public static StageLoader Instance
        {
            get { if (instance == null) { instance = new StageLoader(); } return instance; }
        }

        public static PlayerIndex PlayerIndex
        {
            // Write-only; set this before loading, or stages get the enum default,
            // PlayerIndex.One.
            set { playerIndex = value; }
        }

        /// <summary>
        /// Explicit interface implementation, so it can be called only through an IStageLoader
        /// reference.
        /// </summary>
        IStage IStageLoader.LoadStage()
        {
            Stage stage = new Stage();
            stage.SetPlayer(playerIndex);
            return stage;
        }
    }
}
