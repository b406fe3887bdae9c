// Stand-in for Quasar.GameUtils: only the members Zombie Football calls (the game lifecycle and the platform layer).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Sections;
using Quasar.Global;
using Quasar.GUI;

namespace Quasar.GameUtils.Game
{
    /// <summary>
    /// The game: its start order (Start), the per-frame loop (MainLoop: each section's MainLoop,
    /// then its scenes' Update; Render), the current section and the extra sections drawn behind
    /// (Priority.None) or over it.
    /// </summary>
    public abstract class BaseGame
    {
        private static BaseGame instance;

        private readonly string containerName;
        private readonly List<ExtraSection> extraSections = new List<ExtraSection>();
        private GameSection currentSection;
        private bool switchPending;
        private int nextSectionId;
        private GameSection nextSection;
        private bool finished;

        protected BaseGame(string containerName, bool unused)
        {
            this.containerName = containerName;
            instance = this;
            Engine.Game = this;
        }

        public static BaseGame Instance
        {
            get { return instance; }
        }

        public string ContainerName
        {
            get { return containerName; }
        }

        public GameSection CurrentSection
        {
            get { return currentSection; }
        }

        public bool IsFinished
        {
            get { return finished; }
        }

        /// <summary>
        /// The section built by GetSection at the next MainLoop.
        /// </summary>
        public int NextGameSectionId
        {
            set
            {
                switchPending = true;
                nextSectionId = value;
                nextSection = null;
            }
        }

        /// <summary>
        /// The section loaded at the next MainLoop.
        /// </summary>
        public GameSection NextGameSection
        {
            set
            {
                switchPending = true;
                nextSection = value;
            }
        }

        /// <summary>
        /// The start order of the host: LoadConfig, LoadTemplate, PreloadThings, InitGame, then
        /// section 0. Tests call it without a window.
        /// </summary>
        internal void Start()
        {
            instance = this;
            Engine.Game = this;
            LoadConfig();
            LoadTemplate();
            PreloadThings();
            InitGame();
            NextGameSectionId = 0;
            ApplySectionSwitch();
        }

        public virtual void LoadConfig()
        {
        }

        protected virtual void LoadTemplate()
        {
        }

        protected virtual void PreloadThings()
        {
        }

        public virtual void InitGame()
        {
        }

        public virtual GameSection GetSection(int sectionId)
        {
            return null;
        }

        protected virtual void LoadSection(GameSection section, bool initSection)
        {
            currentSection = section;
            Console.WriteLine("[section] " + section.GetType().Name + " (" + section.Id + ")");
            if (initSection && !section.IsInitialised)
                section.InitSection();
        }

        protected virtual bool IsSignInSafe(PlayerIndex playerIndex, int state)
        {
            return true;
        }

        protected virtual bool IsMenuState(int state)
        {
            return true;
        }

        public virtual void MainLoop()
        {
            ApplySectionSwitch();

            if (PlatformInterface.Instance != null)
                PlatformInterface.Instance.Update();

            foreach (ExtraSection extra in extraSections.ToArray())
                if (extra.Priority == Priority.None)
                    RunSection(extra);

            if (currentSection != null)
                RunSection(currentSection);

            foreach (ExtraSection extra in extraSections.ToArray())
                if (extra.Priority != Priority.None)
                    RunSection(extra);
        }

        private static void RunSection(Section section)
        {
            section.MainLoop();
            section.UpdateScenes();
        }

        public void Render()
        {
            foreach (ExtraSection extra in extraSections.ToArray())
                if (extra.Priority == Priority.None)
                    extra.Render();

            if (currentSection != null)
                currentSection.Render();

            foreach (ExtraSection extra in extraSections.ToArray())
                if (extra.Priority != Priority.None)
                    extra.Render();
        }

        private void ApplySectionSwitch()
        {
            if (!switchPending)
                return;

            switchPending = false;
            GameSection given = nextSection;
            nextSection = null;

            if (currentSection != null)
            {
                currentSection.Dispose();
                currentSection = null;
            }

            GameSection section = given ?? GetSection(nextSectionId);
            if (section != null)
                LoadSection(section, true);
        }

        public void AddExtraSection(ExtraSection section)
        {
            if (extraSections.Contains(section))
                return;
            if (!section.IsInitialised)
                section.InitSection();
            extraSections.Add(section);
        }

        public void RemoveExtraSection(ExtraSection section)
        {
            extraSections.Remove(section);
        }

        public void GoToMainMenu()
        {
            NextGameSectionId = 0;
        }

        public void FinishGame()
        {
            finished = true;
        }

        /// <summary>
        /// There is no art to preload: the folder is only looked at.
        /// </summary>
        protected void preloadAssetDir(string dir)
        {
            string path = Path.Combine(Engine.ContentManager.RootDirectory, dir);
            if (Directory.Exists(path))
                Directory.GetFiles(path);
        }

        public virtual void Dispose()
        {
            if (currentSection != null)
            {
                currentSection.Dispose();
                currentSection = null;
            }
        }
    }

    /// <summary>
    /// The platform layer (sign-in, messaging, purchase); NeutralPlatformInterface is the PC one.
    /// </summary>
    public abstract class PlatformInterface
    {
        protected static PlatformInterface instance;

        protected ISignedInGamer[] gamers = new ISignedInGamer[4];
        protected List<ISignedInGamer> signedGamers = new List<ISignedInGamer>();

        public Action<PlayerIndex, ISignedInGamer> SignedIn;
        public Action<PlayerIndex, ISignedInGamer> SignedOut;

        public static PlatformInterface Instance
        {
            get { return instance; }
        }

        public static void Init(XNAGame game, bool isTrial, string purchaseURL, bool hasAwards)
        {
        }

        public virtual IGamer GetGamer(PlayerIndex who)
        {
            return gamers[(int)who];
        }

        public void InitAwardManager()
        {
            AwardManager.Create();
        }

        public abstract void ShowSignIn(int paneCount, bool onlineOnly);

        public abstract void Update();

        public abstract bool CanSendMessages(PlayerIndex who);

        public abstract bool SendToFriends(PlayerIndex who, string message);

        public abstract bool IsGuideVisible { get; }

        public abstract bool HasMessaging { get; }

        public abstract bool SupportsInGameUnlock { get; }

        public abstract bool SupportsUnlock { get; }

        public abstract bool SupportsFriends { get; }

        public abstract bool IsTrial { get; }

        public abstract void TryBuy(PlayerIndex who, Layout layout);

        public abstract bool TryBuy(PlayerIndex who);
    }

    public interface IGamer
    {
        string Gamertag { get; }

        Texture2D GetTexture();

        void SetPresence(GamerPresenceMode presenceMode);

        void SetPresence(GamerPresenceMode presenceMode, int presenceValue);
    }

    public interface ISignedInGamer : IGamer
    {
        PlayerIndex PlayerIndex { get; }

        bool AllowOnlineSessions { get; }

        IEnumerable<IFriendGamer> GetFriends();
    }

    public interface IFriendGamer : IGamer
    {
    }

    public enum GamerPresenceMode
    {
        Menu,
        InMenuGraphics,
        WaitingInLoadingMode,
        MainMenu,
        VisiSettings,
    }

    /// <summary>
    /// Library states and section ids (below 10; the game's own start at 10).
    /// </summary>
    public static class GameState
    {
        public const int
            GameSection = 1,
            SimpleMessage = 2,
            HowToPlay = 3,
            HighScores = 4,
            AwardsList = 5,
            Credits = 7,
            OtherGames = 8;
    }
}
