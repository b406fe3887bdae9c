using Quasar;
using Quasar.Audios;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Template.Controls;
using Quasar.Global;
using Quasar.GUI;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Meshes.Text;
using ZombieFootball.Logic;
using ZombieFootball.Scores;
using ZombieFootball.Sections;
using ZombieFootball.Template.Controls;

namespace ZombieFootball.Template
{
    /// <summary>
    /// The game's look for the GUI: fonts, colours and menu sounds, the visual of each control
    /// and layout title, and the stage section built for a loaded stage.
    /// </summary>
    class ExtendedGameTemplate : GameTemplate
    {
        /// <summary>
        /// The key this template is registered under, given to the layouts built in code.
        /// </summary>
        public const string Template = "ZombieFootball";

        /// <summary>
        /// Section ids the stage and the shop go to, from the same set as MenuSectionIds. Retry
        /// goes through the loading section, which starts a new round of the same setup.
        /// </summary>
        public enum ZombieFootballSections
        {
            Stage = ExtendedGameState.Playing,
            StageRetry = ExtendedGameState.Loading,
            End = MenuSectionIds.Main,
            Shop = ExtendedGameState.Shop
        }

        private static Font menuFont = new Font();
        private static Font hudFont = new Font();

        public static Font MenuFont { get { return menuFont; } }

        public static Font HUDFont { get { return hudFont; } }

        public ExtendedGameTemplate()
        {
            GameTemplate.TitleFont = new Font();
            GameTemplate.StandardFont = new Font();
            GameTemplate.TitleColor = GameMath.RGBToVector(255, 255, 100);
            GameTemplate.DialogTitleColor = GameMath.RGBToVector(200, 0, 0);
            GameTemplate.InteractionAudio = new SimpleAudio(SoundEffectManager.SoundEffects["GUI/Select"]);
            GameTemplate.SelectorAudio = new SimpleAudio(SoundEffectManager.SoundEffects["GUI/Change"]);
        }

        public override Element CreateControlElement(Control control)
        {
            // Selector derives from Button, so it is checked first.
            Selector selector = control as Selector;
            if (selector != null)
                return new MenuSelectorItem(selector);

            Button button = control as Button;
            if (button != null)
                return new MenuButtonItem(button);

            ProHighscores<GameHighscore> scores = control as ProHighscores<GameHighscore>;
            if (scores != null)
                return new ProHighScoresNode(scores);

            Shop shop = control as Shop;
            if (shop != null)
                return new ShopNode(shop);

            return base.CreateControlElement(control);
        }

        public override Element CreateTitleElement(Layout layout)
        {
            return new ANLayoutTitle(layout);
        }

        public override GameSection CreateStageSection(IStage stage)
        {
            var section = new StageSection((Stage)stage);
            section.InitScenes();
            return section;
        }
    }
}
