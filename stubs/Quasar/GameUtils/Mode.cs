// Stand-in for Quasar.GameUtils: only the members Zombie Football calls (game mode: setup, rounds, stages).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar.GameUtils.Logic.Mode
{
    /// <summary>
    /// A playable stage; updated every frame by its GameData, disposed (if IDisposable) by
    /// GameData.DisposeStage.
    /// </summary>
    public interface IStage
    {
        void Update();
    }

    public interface IStageLoader
    {
        IStage LoadStage();
    }

    /// <summary>
    /// What the player chose to play: the pads and the mode. It makes the data that lasts
    /// across the rounds of a game.
    /// </summary>
    public abstract class GameSetup
    {
        public IList<PlayerIndex> PlayerIndices { get; protected set; }

        public abstract PersistentGameData CreatePersistentData();

        internal virtual int GameModeValue
        {
            get { return 0; }
        }
    }

    public abstract class BaseGameSetup<TMode> : GameSetup
        where TMode : struct
    {
        protected BaseGameSetup(TMode gameMode, params PlayerIndex[] playerIndices)
        {
            GameMode = gameMode;
            PlayerIndices = playerIndices;
        }

        public TMode GameMode { get; protected set; }

        internal override int GameModeValue
        {
            get { return Convert.ToInt32(GameMode); }
        }
    }

    /// <summary>
    /// The data of a game that lasts across its rounds; each round is a new GameData.
    /// </summary>
    public abstract class PersistentGameData
    {
        private readonly GameSetup setup;

        protected PersistentGameData(GameSetup setup)
        {
            this.setup = setup;
        }

        public GameSetup Setup
        {
            get { return setup; }
        }

        public GameData PrepareNextRound()
        {
            return DoPrepareNextRound();
        }

        protected abstract GameData DoPrepareNextRound();
    }

    public abstract class SimplePersistentGameData<TConfig> : PersistentGameData
        where TConfig : GameSetup
    {
        protected SimplePersistentGameData(TConfig config)
            : base(config)
        {
        }
    }

    public delegate void GameDataHandler(GameData data);

    /// <summary>
    /// One round: it loads its stage, updates it every frame, and tells when the stage is finished.
    /// </summary>
    public abstract class GameData
    {
        private IStage loadedStage;
        private bool stageLoaded;

        protected string modeDescription;
        protected string modeShortDescription;
        protected string modeTitle;

        public event GameDataHandler OnStageFinished;

        /// <summary>
        /// True once LoadStage ran for this round (the stage loader starts a new round then).
        /// </summary>
        public bool StageLoaded
        {
            get { return stageLoaded; }
        }

        internal IStage LoadedStage
        {
            get { return loadedStage; }
        }

        public virtual void PrepareNextStage()
        {
        }

        public IStage LoadStage()
        {
            loadedStage = DoLoadStage();
            stageLoaded = true;
            return loadedStage;
        }

        protected virtual IStage DoLoadStage()
        {
            return null;
        }

        public virtual void Update()
        {
            if (loadedStage != null)
                loadedStage.Update();
        }

        public virtual void FinishStage()
        {
            if (OnStageFinished != null)
                OnStageFinished(this);
        }

        public void DisposeStage()
        {
            IDisposable disposable = loadedStage as IDisposable;
            if (disposable != null)
                disposable.Dispose();
            loadedStage = null;
        }
    }

    public abstract class BaseGameData<TStage> : GameData
        where TStage : class, IStage
    {
        private readonly IStageLoader stageLoader;

        protected BaseGameData(PersistentGameData persistentData, IStageLoader stageLoader)
        {
            this.stageLoader = stageLoader;
        }

        /// <summary>
        /// The loaded stage; null before LoadStage and after DisposeStage.
        /// </summary>
        public TStage Stage
        {
            get { return LoadedStage as TStage; }
        }

        protected override IStage DoLoadStage()
        {
            return stageLoader.LoadStage();
        }
    }

    /// <summary>
    /// The game being played: its setup, the data across rounds, and the current round.
    /// </summary>
    public static class GameManager
    {
        private static PersistentGameData persistentData;

        public static GameSetup CurrentSetup { get; private set; }

        public static GameData CurrentGame { get; private set; }

        /// <summary>
        /// The setup's mode as an int (0 when there is no setup).
        /// </summary>
        public static int GameMode
        {
            get { return CurrentSetup == null ? 0 : CurrentSetup.GameModeValue; }
        }

        public static void Clear()
        {
            CurrentSetup = null;
            persistentData = null;
            CurrentGame = null;
        }

        public static void SetSetup(GameSetup setup)
        {
            CurrentSetup = setup;
        }

        /// <summary>
        /// The setup makes its persistent data; the current game is its first round.
        /// </summary>
        public static void StartGame()
        {
            persistentData = CurrentSetup.CreatePersistentData();
            CurrentGame = persistentData.PrepareNextRound();
        }

        /// <summary>
        /// The next round of the same setup (Retry).
        /// </summary>
        public static void NextRound()
        {
            CurrentGame = persistentData.PrepareNextRound();
        }
    }
}
