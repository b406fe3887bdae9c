/*
 * Configures the game on top of the engine's BaseGame: it loads config, registers the template and
 * maps menu section ids to section objects. Section loading also manages a shared background
 * section, attached for every section except a listed few. Each main-loop tick updates awards and
 * scores after the base loop. Startup preloads content folders and every sprite animation set, and
 * disposal saves awards before the base shutdown. It also holds one lazily built antialias pass,
 * shared as a static.
 */
using System.IO;
using Quasar;
using Quasar.Animation;
using Quasar.Global;
using Quasar.GUI;
using Quasar.GUI.Elements;
using Quasar.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZombieFootball.Config;
using ZombieFootball.Template;
using ZombieFootball.Logic;
using Microsoft.Xna.Framework.Input;
using ZombieFootball.Sections;
using Quasar.Render;
using Quasar.Render.Passes;
using Microsoft.Xna.Framework.Content;
using Quasar.GameUtils.Game;
using Microsoft.Xna.Framework.Media;
using ZombieFootball.Items.Game;
using Quasar.Audios;
using Microsoft.Xna.Framework.Audio;
using Quasar.GameUtils.Scores;
using ZombieFootball.Scores;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Sections;
using Quasar.Language;
using ZombieFootball.Items.Game.HUD;
using ZombieFootball.Logic.Mode.Arcade;

namespace ZombieFootball
{
    public class ZombieFootballGame : BaseGame
    {
        public const string ContainerName = "ZombieFootball";

        public ZombieFootballGame()
            :base(ContainerName, false)
        {
        }

        public override void LoadConfig()
        {
            GameConfig.LoadConfig();
        }

        public override void InitGame()
        {
            base.InitGame();
            // The award manager is initialized here, before MainLoop starts calling
            // AwardManager.Update each tick.
            PlatformInterface.Instance.InitAwardManager();
            GameScoreManager.Instance.Update();
            AddExtraSection(AwardsSection.Instance);

            // From here on, stick input below a 0.25 deflection falls inside the dead zone.
            Gamepad.SetDeadZone(new Gamepad.DeadZoneSetting(0.25f));
        }

        protected override void LoadSection(GameSection section, bool initSection)
        {
            // The background is detached first so the sections listed below never keep it;
            // re-adding it after loading keeps a single instance attached.
            if (BGSection.HasInstance)
            {
                base.RemoveExtraSection(BGSection.Instance);
            }
            base.LoadSection(section, initSection);

            // Ids 2, 3, 6 and 9 and the playing state get no background; any other id, including
            // those served by base.GetSection, gets it.
            switch (section.Id)
            {
                case 2:
                case 3:
                case 6:
                case 9:
                case ExtendedGameState.Playing:
                    //no bg
                    break;
                default:
                    //add bg
                    Engine.Game.AddExtraSection(BGSection.Instance);
                    break;
            }
        }

        public override void MainLoop()
        {
            base.MainLoop();
            AwardManager.Instance.Update();
            GameScoreManager.Instance.Update();
        }

        protected override void LoadTemplate()
        {
            TemplateManager.Templates.AddTemplate(ExtendedGameTemplate.Template, new ExtendedGameTemplate());
        }

        /// <summary>
        /// Sign-in changes are refused while a game section or a simple message is showing; every
        /// other state allows them.
        /// </summary>
        protected override bool IsSignInSafe(PlayerIndex playerIndex, int state)
        {
            return state != GameState.GameSection && state != GameState.SimpleMessage;
        }

        /// <summary>
        /// Every state except the in-game section and the how-to-play screen counts as a menu
        /// state.
        /// </summary>
        protected override bool IsMenuState(int state)
        {
            return state != GameState.GameSection && state != GameState.HowToPlay;
        }

        /// <summary>
        /// Ids not listed here fall through to the base class, which supplies its own sections.
        /// </summary>
        public override GameSection GetSection(int sectionId)
        {
            switch (sectionId)
            {
                case MenuSectionIds.Main:
                    return new MainMenuSection();
                case MenuSectionIds.Loading:
                    return new LoadingSection();
                case MenuSectionIds.Settings:
                    return new SettingsSection();
                case MenuSectionIds.Scores:
                    return new HighScoresSection();
                case MenuSectionIds.Extras:
                    return new ExtrasSection();
                case MenuSectionIds.Credits:
                    return new Sections.CreditsSection(MenuSectionIds.Extras);
                case MenuSectionIds.OtherGames:
                    return new OtherGamesSection(MenuSectionIds.Extras);
                case MenuSectionIds.Shop:
                    return new ShopSection();
                default:
                    return base.GetSection(sectionId);
            }
        }

        protected override void PreloadThings()
        {
            // Instance is read only for the side effect of creating the shop manager during
            // preload; the value is discarded.
            _ = ShopManager.Instance;
            preloadAssetDir("Textures/GUI/");
            preloadAssetDir("Layouts/");
            preloadAssetDir("Textures/");
            preloadAssetDir("MenuMusic/");
            preloadAssetDir("Shaders/");
            preloadAssetDir("Shaders/Particles/");
            preloadAssetDir("Shaders/SpriteAnims/");
            preloadAssetDir("Sounds/");
            preloadAssetDir("Sounds/Enemies/");
            preloadAssetDir("Sounds/Player/");
            preloadAssetDir("Sounds/Powerups/");
            preloadAssetDir("Sounds/Shots/");
            preloadAssetDir("Sounds/Splat/");
            preloadAssetDir("Textures/Credits/");
            preloadAssetDir("Textures/HowToPlay/");
            preloadAssetDir("Textures/HUD/");
            preloadAssetDir("Textures/HUD/PowerUps/");
            preloadAssetDir("Textures/OtherGames/");
            preloadAssetDir("Textures/Awards/");
            preloadAssetDir("Textures/Attacks/");
            preloadAssetDir("Textures/Enemies/");
            preloadAssetDir("Textures/Particles/");
            preloadAssetDir("Textures/ShopItems/");
            preloadAssetDir("Textures/Powerups/");
            preloadAssetDir("SpriteAnims/");
            // After the folder preload, each compiled sprite animation file is looked up by name
            // in SpriteAnimationManager.Sets; the result is unused, so the lookups run only for
            // what the indexer does on access.
            var info = new DirectoryInfo(Engine.ContentManager.RootDirectory + "/SpriteAnims/");
            if (info.Exists)
            {
                foreach (var fi in info.GetFiles("*.xnb"))
                {
                    string name = fi.Name;
                    // Drops the four characters of ".xnb", so Walk.xnb becomes the set name Walk.
                    name = name.Substring(0, name.Length - 4); //rem extension
                    var set = SpriteAnimationManager.Sets[name];
                }
            }
            preloadAssetDir("Particles/");
            preloadAssetDir("Music/");
            // The base preload runs after all of the game's own folders.
            base.PreloadThings();
        }

        private static RenderPass2D aaPass;

        public static RenderPass2D AntialiasPass
        {
            get
            {
                // Built on first access with the back buffer size at that moment, then reused;
                // later changes to the back buffer size do not rebuild it.
                if (aaPass == null)
                {
                    aaPass = new AntialiasRenderPass(Engine.BackBufferSize, 4);
                }
                return aaPass;
            }
        }

        public override void Dispose()
        {
            // Awards are saved before base.Dispose runs.
            AwardManager.Instance.Save();
            base.Dispose();
        }
    }
}
