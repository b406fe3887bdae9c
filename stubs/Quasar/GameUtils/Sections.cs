// Stand-in for Quasar.GameUtils: only the members Zombie Football calls (sections: the screens of the game and the overlays).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Template.Controls;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Language;
using Quasar.Render;

namespace Quasar.GameUtils.Sections
{
    /// <summary>
    /// A set of scenes, updated by the game after MainLoop and drawn by Render (a disabled scene
    /// does neither).
    /// </summary>
    public abstract class Section
    {
        private readonly List<Scene> scenes = new List<Scene>();
        private bool initialised;

        public bool IsInitialised
        {
            get { return initialised; }
        }

        /// <summary>
        /// Builds the scenes (once).
        /// </summary>
        public virtual void InitSection()
        {
            initialised = true;
            initScenes();
        }

        protected virtual void initScenes()
        {
        }

        /// <summary>
        /// Adds a scene to update and draw; the flag (main scene) is kept for the render passes,
        /// which draw nothing here.
        /// </summary>
        public void AddScene(Scene scene, bool mainScene)
        {
            scenes.Add(scene);
        }

        /// <summary>
        /// The section's own work of a frame; the game updates the scenes after it
        /// (StageSection.MainLoop does not call the base).
        /// </summary>
        public virtual void MainLoop()
        {
        }

        internal void UpdateScenes()
        {
            foreach (Scene scene in scenes.ToArray())
                scene.Update();
        }

        public virtual void Render()
        {
            foreach (Scene scene in scenes.ToArray())
                scene.Render();
        }

        /// <summary>
        /// Forgets the scenes; disposing them is up to whoever made them.
        /// </summary>
        public virtual void Dispose()
        {
            scenes.Clear();
        }
    }

    /// <summary>
    /// A section with an id that the game switches to (BaseGame.NextGameSectionId).
    /// </summary>
    public class GameSection : Section
    {
        private readonly int id;
        private readonly List<RenderProcess> extraRenderProcesses = new List<RenderProcess>();

        protected RenderPass2D mainRenderPass;

        public GameSection(int id)
        {
            this.id = id;
        }

        public int Id
        {
            get { return id; }
        }

        public RenderPass2D MainRenderPass
        {
            get { return mainRenderPass; }
        }

        public override void InitSection()
        {
            base.InitSection();
            initRenderProcesses();
        }

        protected virtual void initRenderProcesses()
        {
        }

        public void AddExtraRenderProcess(RenderProcess renderProcess)
        {
            extraRenderProcesses.Add(renderProcess);
        }
    }

    /// <summary>
    /// A section showing a layout: its controls' events, Layout.Update every frame, and the
    /// layout drawn in a LayoutScene.
    /// </summary>
    public class GUISection : GameSection
    {
        private readonly Layout layout;
        private LayoutScene layoutScene;

        public GUISection(int id, string layoutName)
            : this(id, Layout.Load(layoutName))
        {
        }

        public GUISection(int id, Layout layout)
            : base(id)
        {
            this.layout = layout;
        }

        public Layout Layout
        {
            get { return layout; }
        }

        public void RegisterButtonEvent(string controlPath, Action<Button, PlayerIndex> handler)
        {
            Button button = layout.GetControl(controlPath) as Button;
            if (button != null)
                button.OnInteraction += handler;
        }

        public void UnRegisterButtonEvent(string controlPath, Action<Button, PlayerIndex> handler)
        {
            Button button = layout.GetControl(controlPath) as Button;
            if (button != null)
                button.OnInteraction -= handler;
        }

        public void RegisterGroupCancelEvent(string groupPath, Func<Group, PlayerIndex, bool> handler)
        {
            Group group = layout.GetControl(groupPath) as Group;
            if (group != null)
                group.OnCancel += handler;
        }

        protected override void initScenes()
        {
            layoutScene = new LayoutScene(layout);
            AddScene(layoutScene, true);
        }

        public override void MainLoop()
        {
            layout.Update();
            base.MainLoop();
        }

        public override void Dispose()
        {
            if (layoutScene != null)
                layoutScene.Dispose();
            layoutScene = null;
            layout.Dispose();
            base.Dispose();
        }
    }

    public enum Priority
    {
        /// <summary>Behind the current section (a background).</summary>
        None,
        Low,
        Normal,
        High,
    }

    /// <summary>
    /// A section updated and drawn with every current section (BaseGame.AddExtraSection).
    /// </summary>
    public class ExtraSection : Section
    {
        private readonly Priority priority;

        public ExtraSection(Priority priority)
        {
            this.priority = priority;
        }

        public Priority Priority
        {
            get { return priority; }
        }
    }

    /// <summary>
    /// A library screen on a layout built in code, titled by a text key: back (cancel) returns to
    /// the given section.
    /// </summary>
    public class ReturningSection : GUISection
    {
        private readonly int returnSectionId;

        public ReturningSection(int id, string titleKey, string template, int returnSectionId)
            : base(id, new Layout("", LanguageManager.Texts[titleKey], template))
        {
            this.returnSectionId = returnSectionId;
            Layout.OnCancel += Back;
        }

        private bool Back(Layout layout, PlayerIndex whoPressed)
        {
            BaseGame.Instance.NextGameSectionId = returnSectionId;
            return true;
        }
    }

    /// <summary>
    /// The credits list of a CreditsSection.
    /// </summary>
    public class CreditsList
    {
        private readonly List<string> lines = new List<string>();

        internal IList<string> Lines
        {
            get { return lines; }
        }

        public void AddItem(string title, Texture2D image, string text)
        {
            string[] parts = text.Split('\n');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = parts[i].Trim();
            lines.Add(title + ": " + string.Join(" / ", parts));
        }

        public void AddItem(string name, string nick, Texture2D image, CreditsFunctions roles)
        {
            lines.Add(name + " \"" + nick + "\": " + roles);
        }
    }

    /// <summary>
    /// The credits, listed on the console when shown; back returns to the previous section.
    /// </summary>
    public class CreditsSection : ReturningSection
    {
        protected CreditsList credits = new CreditsList();

        public CreditsSection(int previousSectionId, string template)
            : base(GameState.Credits, "CREDITS", template, previousSectionId)
        {
        }

        public override void InitSection()
        {
            base.InitSection();
            foreach (string line in credits.Lines)
                Console.WriteLine("[credits] " + line);
        }
    }

    /// <summary>
    /// The high-score table of the game's score manager (the last ScoreManager created registers
    /// itself here), listed on the console when shown; back returns to Extras.
    /// </summary>
    public class HighScoresSection : ReturningSection
    {
        /// <summary>
        /// Section id of the game's Extras menu.
        /// </summary>
        private const int ExtrasSectionId = 13;

        public static IScoreManager ScoreManager { get; set; }

        public HighScoresSection()
            : base(GameState.HighScores, "HIGH_SCORES", TemplateManager.Templates.DefaultKey, ExtrasSectionId)
        {
            if (ScoreManager != null)
                Layout.AddControl(ScoreManager.CreateHighscoresControl(Layout));
        }

        public override void InitSection()
        {
            base.InitSection();
            IList<Highscore> scores = ScoreManager != null ? ScoreManager.GetHighscores(ScorePeriod.All) : new List<Highscore>();
            if (scores.Count == 0)
                Console.WriteLine("[scores] (none)");
            for (int i = 0; i < scores.Count; i++)
            {
                ISimpleHighscore simple = scores[i] as ISimpleHighscore;
                Console.WriteLine("[scores] " + (i + 1) + ". " + scores[i].Gamertag + " " + (simple != null ? simple.Score.ToString() : ""));
            }
        }
    }

    /// <summary>
    /// Nothing to show on this platform; back returns to the previous section.
    /// </summary>
    public class OtherGamesSection : ReturningSection
    {
        public OtherGamesSection(int previousSectionId)
            : base(GameState.OtherGames, "OTHER_GAMES", TemplateManager.Templates.DefaultKey, previousSectionId)
        {
        }
    }

    /// <summary>
    /// The overlay that shows an award when it unlocks: "[award] title" on the console.
    /// </summary>
    public class AwardsSection : ExtraSection
    {
        private static AwardsSection instance;

        private AwardsSection()
            : base(Priority.High)
        {
            AwardManager.AwardUnlocked += OnAwardUnlocked;
        }

        public static AwardsSection Instance
        {
            get
            {
                if (instance == null)
                    instance = new AwardsSection();
                return instance;
            }
        }

        private void OnAwardUnlocked(Award award)
        {
            Console.WriteLine("[award] " + award.Title);
        }
    }

    /// <summary>
    /// Every award with its state, listed on the console when shown; back returns to the given
    /// section.
    /// </summary>
    public class AwardsListSection : ReturningSection
    {
        public AwardsListSection(PlayerIndex playerIndex, int returnSectionId, string template)
            : base(GameState.AwardsList, "AWARDS", template, returnSectionId)
        {
        }

        public override void InitSection()
        {
            base.InitSection();
            foreach (Award award in AwardManager.Instance.Awards)
            {
                string state = award.Unlocked ? "UNLOCKED" : "locked";
                if (!award.Unlocked && award.Goal > 0)
                    state += " (" + award.Progress + "/" + award.Goal + ")";
                Console.WriteLine("[awards] " + award.Title + ": " + state);
            }
        }
    }
}
