// Stand-in for the Quasar engine: only the members Zombie Football calls.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Audios;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.Meshes.Text;

namespace Quasar.GameUtils.Template
{
    /// <summary>
    /// The look of the GUI: fonts, colours, sounds, and the factories of the control visuals that
    /// a game's template overrides.
    /// </summary>
    public class GameTemplate
    {
        public static Font TitleFont { get; set; } = new Font();

        public static Font StandardFont { get; set; } = new Font();

        public static Vector3 TitleColor { get; set; } = Vector3.One;

        public static Vector3 DialogTitleColor { get; set; } = Vector3.One;

        public static Quasar.Global.Audio InteractionAudio { get; set; } = new SimpleAudio(null);

        public static Quasar.Global.Audio SelectorAudio { get; set; } = new SimpleAudio(null);

        /// <summary>
        /// The visual of a control of a layout built with this template; null draws nothing.
        /// </summary>
        public virtual Element CreateControlElement(Control control)
        {
            return null;
        }

        /// <summary>
        /// The visual of a layout's title; null draws nothing.
        /// </summary>
        public virtual Element CreateTitleElement(Layout layout)
        {
            return null;
        }

        /// <summary>
        /// The section that plays a loaded stage (used by the StageLoader control).
        /// </summary>
        public virtual GameSection CreateStageSection(IStage stage)
        {
            return null;
        }
    }

    public static class TemplateManager
    {
        private static readonly TemplateCollection templates = new TemplateCollection();

        public static TemplateCollection Templates { get { return templates; } }
    }

    /// <summary>
    /// Templates by key.
    /// </summary>
    public class TemplateCollection
    {
        private readonly Dictionary<string, GameTemplate> templates = new Dictionary<string, GameTemplate>();

        public void AddTemplate(string key, GameTemplate template)
        {
            if (DefaultKey == null)
                DefaultKey = key;
            templates[key] = template;
        }

        /// <summary>
        /// The template of the key; null when none was added under it.
        /// </summary>
        public GameTemplate this[string key]
        {
            get
            {
                GameTemplate template;
                return key != null && templates.TryGetValue(key, out template) ? template : null;
            }
        }

        /// <summary>
        /// The key of the first template added (the one layout files use by default).
        /// </summary>
        public string DefaultKey { get; private set; }
    }
}

namespace Quasar.GameUtils.Template.Controls
{
    /// <summary>
    /// Loads the current game's stage and builds the section that plays it, on the first Update
    /// after startLoading (so the loading layout is shown first).
    /// </summary>
    public class StageLoader : Control
    {
        private bool loadRequested;
        private bool loaded;

        public StageLoader(Layout layout)
            : base(layout)
        {
            NeedsUserConfirm = true;
        }

        /// <summary>
        /// When false, OnInteraction is raised as soon as the stage is loaded; otherwise it waits
        /// for Interact.
        /// </summary>
        public bool NeedsUserConfirm { get; set; }

        public event Action LoadFinished;
        public event Action OnInteraction;
        public event Action LoadError;

        /// <summary>
        /// The section built for the loaded stage (null until loaded).
        /// </summary>
        public object LoadedSection { get; private set; }

        public void startLoading()
        {
            loadRequested = true;
        }

        public override void Update()
        {
            if (loadRequested && !loaded)
            {
                loadRequested = false;
                Load();
                return;
            }

            if (loaded && NeedsUserConfirm && Quasar.Input.InputManager.MenuInteract())
            {
                NeedsUserConfirm = false;
                if (OnInteraction != null)
                    OnInteraction();
            }
        }

        private void Load()
        {
            try
            {
                GameData game = GameManager.CurrentGame;
                if (game.StageLoaded)
                {
                    // A retry: the stage of this round was already played.
                    GameManager.NextRound();
                    game = GameManager.CurrentGame;
                }
                game.PrepareNextStage();
                IStage stage = game.LoadStage();
                GameTemplate template = Layout.Template;
                LoadedSection = template != null ? template.CreateStageSection(stage) : null;
                if (LoadedSection == null)
                    throw new InvalidOperationException("the template built no section for the stage");
            }
            catch (Exception e)
            {
                Console.WriteLine("[error] stage load failed: " + e.Message);
                if (LoadError != null)
                    LoadError();
                return;
            }

            loaded = true;
            if (LoadFinished != null)
                LoadFinished();
            if (!NeedsUserConfirm && OnInteraction != null)
                OnInteraction();
        }
    }

    /// <summary>
    /// The high-score table of a score manager, for one period.
    /// </summary>
    public class ProHighscores<T> : Control
        where T : Highscore, IComparable<T>, IEquatable<T>, new()
    {
        private readonly ScoreManager<T> scoreManager;

        public ProHighscores(Layout layout, ScoreManager<T> scoreManager)
            : base(layout)
        {
            this.scoreManager = scoreManager;
            Period = ScorePeriod.All;
        }

        public ScoreManager<T> ScoreManager { get { return scoreManager; } }

        public ScorePeriod Period { get; set; }

        /// <summary>
        /// The entries of the period, best first.
        /// </summary>
        public IList<T> Rows { get { return scoreManager.AggregateHighscores(Period); } }
    }

    /// <summary>
    /// The roles of a person in the credits.
    /// </summary>
    [Flags]
    public enum CreditsFunctions
    {
        Programming = 1,
        Design = 2,
        Art = 4,
        Music = 8,
        Sound = 16,
        Production = 32,
        Testing = 64,
    }
}
