/*
 * Menu section for the Extras screen. The constructor binds each button path to a handler that
 * chooses the next section. Both the group cancel and the layout cancel lead to the main menu
 * through Back. Settings, high scores and credits are chosen by section id. Awards instead get a
 * new AwardsListSection that receives the player who pressed and the Extras section id.
 */
using Quasar.GUI;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GameUtils.Sections;
using Microsoft.Xna.Framework;
using Quasar.Elements.Cameras;
using Quasar.GameUtils.Logic;
using Quasar.Global;
using Quasar.GameUtils.Audio;
using Quasar.GameUtils.Game;
using ZombieFootball.Template;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Textures;
using Quasar.Language;
using Quasar.Input;
using Quasar.GameUtils.Player;

namespace ZombieFootball.Sections
{
    class ExtrasSection : GUISection
    {
        /// <summary>
        /// Each path names a control inside MainMenuGroup, the same group whose cancel event is
        /// registered in the constructor.
        /// </summary>
        public const string AwardsButton = "MainMenuGroup/Awards";
        public const string HighScoresButton = "MainMenuGroup/HighScores";
        public const string CreditsButton = "MainMenuGroup/Credits"; 
        const string SettingsButton = "MainMenuGroup/Settings";

        public ExtrasSection()
            : base((int)StageSectionId.ExtrasSection, "Extras")
        {
            RegisterButtonEvent(SettingsButton, SettingsButtonClick);
            RegisterButtonEvent(AwardsButton, AwardsButtonClick);
            RegisterButtonEvent(HighScoresButton, HighScoresButtonClick);
            RegisterButtonEvent(CreditsButton, CreditsButtonClick);

            RegisterGroupCancelEvent("MainMenuGroup", GroupCancel);
            // Both cancel routes end in Back, so the result is the same whichever one fires.
            Layout.OnCancel += LayoutCancel;
        }

        public bool LayoutCancel(Quasar.GUI.Layout layout, PlayerIndex whoPressed)
        {
            Back();
            return true;
        }

        public bool GroupCancel(Quasar.GUI.Controls.Group group, PlayerIndex whoPressed)
        {
            Back();
            return true;
        }

        public void BackButtonClick(Button button, PlayerIndex whoPressed)
        {
            Back();
        }

        void Back()
        {
            Engine.Game.GoToMainMenu();
        }

        private void SettingsButtonClick(Button button, PlayerIndex whoPressed)
        {
            Engine.Game.NextGameSectionId = (int)StageSectionId.SettingsSection;
        }

        public void AwardsButtonClick(Button button, PlayerIndex whoPressed)
        {
            Engine.Game.NextGameSection = new AwardsListSection(whoPressed, (int)StageSectionId.ExtrasSection, ExtendedGameTemplate.Template);
        }

        public void HighScoresButtonClick(Button button, PlayerIndex whoPressed)
        {
            Engine.Game.NextGameSectionId = (int)StageSectionId.HighScoresSection;
        }

        public void CreditsButtonClick(Button button, PlayerIndex whoPressed)
        {
            Engine.Game.NextGameSectionId = (int)StageSectionId.CreditsSection;
        }

        public override void MainLoop()
        {
            // Presence is set on every loop iteration, not only once on entry.
            Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.Menu);
            base.MainLoop();
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
