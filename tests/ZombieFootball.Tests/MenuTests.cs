/*
 * Drives the main menu and Extras by key presses and checks which section each press leads to.
 * Extras is the third main-menu button (Down, Down, Enter). Its first three buttons open settings,
 * the awards list and high scores, and Up from the first one reaches credits. Back from a
 * sub-section returns to Extras. Exit or Back on the main menu instead opens a yes/no dialog,
 * whose outcome is read from IsFinished.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Quasar.GameUtils.Sections;
using Xunit;
using ZombieFootball.Sections;

namespace ZombieFootball.Tests
{
    public class MenuTests
    {
        [Fact]
        public void MainMenuExtrasCreditsBackAndExitPrompt()
        {
            GameRunner.Start();
            using (var output = GameRunner.CaptureConsole())
            {
                GameRunner.Press(Keys.Down);
                GameRunner.Press(Keys.Down);
                GameRunner.Press(Keys.Enter);
                Assert.NotNull(GameRunner.Section<ExtrasSection>());

                GameRunner.Press(Keys.Up);
                GameRunner.Press(Keys.Enter);
                Assert.NotNull(GameRunner.Section<Sections.CreditsSection>());
                // Credits prints three "[credits] " lines. StartsWith needs no CR trimming because
                // only the prefix is matched.
                Assert.Equal(3, Array.FindAll(output.ToString().Split('\n'), l => l.StartsWith("[credits] ")).Length);
            }

            GameRunner.Press(Keys.Escape);
            Assert.NotNull(GameRunner.Section<ExtrasSection>());
            GameRunner.Press(Keys.Escape);
            // Kept so that Assert.Same can later prove that answering No left this same instance
            // rather than a reloaded menu.
            var menu = GameRunner.Section<MainMenuSection>();
            Assert.NotNull(menu);

            // The Exit button asks; No keeps the menu.
            GameRunner.Press(Keys.Up);
            // Up then Enter reaches the Exit button, which opens the dialog.
            GameRunner.Press(Keys.Enter);
            Assert.True(menu.Layout.IsDialogShown);
            // The dialog opens on Yes: Right moves to No, while Enter alone (further down) answers
            // Yes.
            GameRunner.Press(Keys.Right);
            GameRunner.Press(Keys.Enter);
            Assert.False(menu.Layout.IsDialogShown);
            Assert.False(GameRunner.Game.IsFinished);
            Assert.Same(menu, GameRunner.Section<MainMenuSection>());

            // Back on the menu asks too; Yes finishes the game.
            GameRunner.Press(Keys.Escape);
            Assert.True(menu.Layout.IsDialogShown);
            GameRunner.Press(Keys.Enter);
            // IsFinished only turns true through FinishGame, so Yes must end in that call.
            Assert.True(GameRunner.Game.IsFinished);
        }

        /// <summary>
        /// Each Extras button reaches its section through the ids the game joins, and back from it
        /// returns to Extras.
        /// </summary>
        [Theory]
        [InlineData(0, typeof(SettingsSection))]
        [InlineData(1, typeof(AwardsListSection))]
        [InlineData(2, typeof(HighScoresSection))]
        public void ExtrasButtonOpensItsSectionAndBackReturns(int downs, Type section)
        {
            GameRunner.Start();
            GameRunner.Press(Keys.Down);
            GameRunner.Press(Keys.Down);
            GameRunner.Press(Keys.Enter);
            // downs of 0, 1 and 2 select the first three Extras buttons, and the exact section
            // type of each is checked.
            for (int i = 0; i < downs; i++)
                GameRunner.Press(Keys.Down);
            GameRunner.Press(Keys.Enter);
            Assert.IsType(section, GameRunner.Game.CurrentSection);

            GameRunner.Press(Keys.Escape);
            Assert.NotNull(GameRunner.Section<ExtrasSection>());
        }
    }
}
