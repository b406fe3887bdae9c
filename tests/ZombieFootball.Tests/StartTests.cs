/*
 * Checks that a fresh start shows the main menu with its four buttons, registers
 * ExtendedGameTemplate under its key, and leaves the music volume and player name at their
 * defaults.
 */
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Template;
using Quasar.GUI.Controls;
using Xunit;
using ZombieFootball.Config;
using ZombieFootball.Sections;
using ZombieFootball.Template;

namespace ZombieFootball.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsMainMenuWithDefaultConfigAndProfile()
        {
            GameRunner.Start();

            var menu = GameRunner.Section<MainMenuSection>();
            Assert.NotNull(menu);
            Assert.IsType<ExtendedGameTemplate>(TemplateManager.Templates[ExtendedGameTemplate.Template]);
            foreach (var name in new[] { "Play", "Shop", "Extras", "Exit" })
                Assert.NotNull(menu.Layout.GetControl("MainMenuGroup/" + name));
            // Full game with no purchase address: the unlock button is removed.
            Assert.Null(menu.Layout.GetControl("MainMenuGroup/Unlock"));
            // 0.6 is the same default music volume that the settings tests restore when no config
            // file can be read.
            Assert.Equal(0.6f, GameConfig.MusicVolume);
            Assert.StartsWith("Player", Player.GetPlayerName(Microsoft.Xna.Framework.PlayerIndex.One));
        }
    }
}
