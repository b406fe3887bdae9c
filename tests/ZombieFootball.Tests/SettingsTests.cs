/*
 * Checks the settings screens and the profile name. Key presses drive the menus to
 * SettingsSection, GraphicsSettingsSection or the name input. The tests then check the live values
 * in Audio, Gamepad, GameConfig and Player, and the items written to config.xml in isolated
 * storage. GameRunner.Start(clearStorage: false) starts a new run that reads the same file.
 * ClearStorage plus WriteConfig prepare the file before such a start. Stored and WriteConfig read
 * and write the Config/Section/Item XML directly.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Quasar.GameUtils.Player;
using Quasar.Global;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using Xunit;
using ZombieFootball.Config;
using ZombieFootball.Sections;

namespace ZombieFootball.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void VolumesAndVibrationAreAppliedSavedAndRestored()
        {
            GameRunner.Start();
            var settings = OpenSettings();
            // VibrateUntil is captured before any change so that a test rumble shows up as a
            // different value.
            long rumble = Gamepad.Instance(PlayerIndex.One).VibrateUntil;

            // Down moves to Music. Three Left steps take the volume from the 0.6 default to 0.3,
            // so each step is 0.1.
            GameRunner.Press(Keys.Down);
            for (int i = 0; i < 3; i++)
                GameRunner.Press(Keys.Left);
            Assert.Equal(0.3f, Audio.MusicVolume, 3);
            // Down moves to Vibration, and Right switches it on.
            GameRunner.Press(Keys.Down);
            GameRunner.Press(Keys.Right);
            // The test rumble for switching vibration on.
            Assert.NotEqual(rumble, Gamepad.Instance(PlayerIndex.One).VibrateUntil);
            // Escape leaves Settings for Extras, and the chosen values are already in config.xml
            // when the next lines read it.
            GameRunner.Press(Keys.Escape);

            Assert.NotNull(GameRunner.Section<ExtrasSection>());
            Assert.True(Gamepad.VibrationEnabled);
            Assert.Equal("0.3", Stored("General", "MusicVolume"));
            Assert.Equal("True", Stored("General", "Vibration"));

            // This starts a new run on the same storage, so the restored values come from the
            // file.
            GameRunner.Start(clearStorage: false);
            Assert.Equal(0.3f, Audio.MusicVolume, 3);
            Assert.True(GameConfig.VibrationEnabled);
            rumble = Gamepad.Instance(PlayerIndex.One).VibrateUntil;
            settings = OpenSettings();
            // 0.3 is shown as the 30% option.
            Assert.Equal("30%", SelectorOf(settings, "Music").CurrentOptionValue);
            Assert.Equal("ON", SelectorOf(settings, "Vibration").CurrentOptionValue);
            // Showing the stored choice is no switch: no test rumble.
            Assert.Equal(rumble, Gamepad.Instance(PlayerIndex.One).VibrateUntil);
        }

        [Fact]
        public void GraphicsChangeIsStoredAndAsksForRestart()
        {
            var graphics = OpenGraphicsAtAdapterSize();
            // On the graphics screen, three Downs reach the fourth item, and Right changes it;
            // Fullscreen is expected to be true afterwards.
            for (int i = 0; i < 3; i++)
                GameRunner.Press(Keys.Down);
            GameRunner.Press(Keys.Right);
            GameRunner.Press(Keys.Escape);

            // A changed setting makes Escape show a dialog instead of leaving, with the value
            // already stored. Enter answers the dialog and leads to the main menu.
            Assert.True(graphics.Layout.IsDialogShown);
            Assert.True(GameConfig.Graphics.Fullscreen);
            Assert.Equal("True", Stored("Graphics", "Fullscreen"));
            GameRunner.Press(Keys.Enter);
            Assert.NotNull(GameRunner.Section<MainMenuSection>());
        }

        [Fact]
        public void GraphicsWithoutChangeGoesBackWithoutRestartDialog()
        {
            var graphics = OpenGraphicsAtAdapterSize();
            // With nothing changed, Escape leads straight to the main menu and shows no dialog.
            GameRunner.Press(Keys.Escape);

            Assert.False(graphics.Layout.IsDialogShown);
            Assert.NotNull(GameRunner.Section<MainMenuSection>());
        }

        [Fact]
        public void ProfileNameIsSignedInSavedAndRestored()
        {
            GameRunner.Start();
            var menu = GameRunner.Section<MainMenuSection>();
            EnterProfileName("Zed", Keys.Enter);

            Assert.Equal("Zed", Player.GetPlayerName(PlayerIndex.One));
            // The main menu's single label ends with the signed-in name.
            Assert.EndsWith("PROFILE:Zed", ProfileLabel(menu));
            Assert.Equal("Zed", Stored("Neutral", "Player_Profile"));

            GameRunner.Start(clearStorage: false);
            Assert.EndsWith("PROFILE:Zed", ProfileLabel(GameRunner.Section<MainMenuSection>()));
        }

        [Fact]
        public void ProfileCancelKeepsTheNameAndEmptyNameSignsOut()
        {
            GameRunner.Start();
            string name = Player.GetPlayerName(PlayerIndex.One);
            // Escape cancels the input, so the name typed is dropped.
            EnterProfileName("Zed", Keys.Escape);
            Assert.Equal(name, Player.GetPlayerName(PlayerIndex.One));

            // An empty name confirmed with Enter signs the player out and stores an empty profile.
            EnterProfileName("", Keys.Enter);
            Assert.False(Player.IsSignedIn(PlayerIndex.One));
            Assert.Equal("", Stored("Neutral", "Player_Profile"));

            GameRunner.Start(clearStorage: false);
            // After a restart with an empty stored profile, the name falls back to one starting
            // with "Player".
            Assert.StartsWith("Player", Player.GetPlayerName(PlayerIndex.One));
        }

        /// <summary>
        /// A run with stored values, then a start with the file gone or broken: the defaults.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("<Config><Section name=\"General\">")]
        public void MissingOrUnreadableConfigGivesTheDefaults(string broken)
        {
            GameRunner.ClearStorage();
            // The first run shows that a written file is read (music 0.1). The defaults checked
            // after the second start can then only come from the file being gone (null) or
            // unreadable (the unclosed XML).
            WriteConfig("<Config><Section name=\"General\"><Item name=\"MusicVolume\" type=\"float\" value=\"0.1\" />"
                + "<Item name=\"Vibration\" type=\"bool\" value=\"True\" /></Section>"
                + "<Section name=\"Graphics\"><Item name=\"ScreenWidth\" type=\"int\" value=\"800\" /></Section>"
                + "<Section name=\"Neutral\"><Item name=\"Player_Profile\" type=\"string\" value=\"Zed\" /></Section></Config>");
            GameRunner.Start(clearStorage: false);
            Assert.Equal(0.1f, Audio.MusicVolume);

            GameRunner.ClearStorage();
            if (broken != null)
                WriteConfig(broken);
            GameRunner.Start(clearStorage: false);

            // Defaults: sound 0.8, music 0.6, vibration off, 1280x720, and a name starting with
            // "Player".
            Assert.Equal(0.8f, Audio.SoundVolume);
            Assert.Equal(0.6f, Audio.MusicVolume);
            Assert.False(Gamepad.VibrationEnabled);
            Assert.Equal(1280, GameConfig.Graphics.ScreenWidth);
            Assert.Equal(720, GameConfig.Graphics.ScreenHeight);
            Assert.StartsWith("Player", Player.GetPlayerName(PlayerIndex.One));
        }

        [Fact]
        public void StoredVolumeIsTruncatedToAnOptionAndNotWrittenBack()
        {
            GameRunner.ClearStorage();
            WriteConfig("<Config><Section name=\"General\"><Item name=\"MusicVolume\" type=\"float\" value=\"0.55\" /></Section></Config>");
            GameRunner.Start(clearStorage: false);
            var settings = OpenSettings();

            // 0.55 is shown as 50%, not 60%, so the selector truncates. Opening the screen leaves
            // the live volume at 0.55.
            Assert.Equal("50%", SelectorOf(settings, "Music").CurrentOptionValue);
            Assert.Equal(0.55f, Audio.MusicVolume);
        }

        static SettingsSection OpenSettings()
        {
            // Down, Down, Enter opens Extras, the third main menu item, and the next Enter opens
            // its first entry, Settings.
            GameRunner.Press(Keys.Down);
            GameRunner.Press(Keys.Down);
            GameRunner.Press(Keys.Enter);
            GameRunner.Press(Keys.Enter);
            var settings = GameRunner.Section<SettingsSection>();
            Assert.NotNull(settings);
            return settings;
        }

        /// <summary>
        /// Sets a process environment variable through libc, so it needs a libc to load.
        /// </summary>
        [DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

        /// <summary>
        /// Created once and kept for the rest of the process, so later calls reuse the same hidden
        /// window.
        /// </summary>
        static Microsoft.Xna.Framework.Game platformWindow;

        /// <summary>
        /// The screen sizes are the adapter's display modes, which MonoGame reads through its SDL
        /// window: a hidden one on SDL's dummy video driver stands in. The stored size is the first
        /// mode, so that only what the test changes is a change.
        /// </summary>
        static GraphicsSettingsSection OpenGraphicsAtAdapterSize()
        {
            if (platformWindow == null)
            {
                // SDL reads the video driver from the environment, so the variable is set before
                // the Game is constructed.
                setenv("SDL_VIDEODRIVER", "dummy", 1);
                platformWindow = new Microsoft.Xna.Framework.Game();
            }
            DisplayMode mode = GraphicsAdapter.DefaultAdapter.SupportedDisplayModes[SurfaceFormat.Color].First();
            GameRunner.ClearStorage();
            WriteConfig("<Config><Section name=\"Graphics\"><Item name=\"ScreenWidth\" type=\"int\" value=\"" + mode.Width
                + "\" /><Item name=\"ScreenHeight\" type=\"int\" value=\"" + mode.Height + "\" /></Section></Config>");
            GameRunner.Start(clearStorage: false);
            OpenSettings();
            // From Settings, three Downs and Enter open the graphics screen.
            for (int i = 0; i < 3; i++)
                GameRunner.Press(Keys.Down);
            GameRunner.Press(Keys.Enter);
            var graphics = GameRunner.Section<GraphicsSettingsSection>();
            Assert.NotNull(graphics);
            return graphics;
        }

        /// <summary>Secondary opens the name input with the current name; it is erased, name typed, then answered.</summary>
        static void EnterProfileName(string name, Keys answer)
        {
            // The length of the current name gives the number of Backspace presses needed to erase
            // it.
            int length = Player.GetPlayerName(PlayerIndex.One).Length;
            GameRunner.Press(Keys.Tab);
            for (int i = 0; i < length; i++)
                GameRunner.Press(Keys.Back);
            // Characters arrive as text input rather than key presses, and one frame runs before
            // the answering key.
            foreach (char c in name)
                InputManager.TextInput(c);
            GameRunner.Frame();
            GameRunner.Press(answer);
        }

        static Selector SelectorOf(SettingsSection settings, string name)
        {
            // The cast throws if the control at that path is not a Selector.
            return (Selector)settings.Layout.GetControl("MainMenuGroup/" + name);
        }

        static string ProfileLabel(MainMenuSection menu)
        {
            // Single throws unless the menu has exactly one Label.
            return menu.Layout.Controls.OfType<Label>().Single().Text;
        }

        static string Stored(string section, string item)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForDomain())
            using (var stream = store.OpenFile("config.xml", FileMode.Open))
            {
                // Single throws if the section or item is missing or appears twice.
                return XDocument.Load(stream).Root.Elements("Section").Single(s => (string)s.Attribute("name") == section)
                    .Elements("Item").Single(i => (string)i.Attribute("name") == item).Attribute("value").Value;
            }
        }

        static void WriteConfig(string text)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForDomain())
            using (var writer = new StreamWriter(store.OpenFile("config.xml", FileMode.Create)))
            {
                writer.Write(text);
            }
        }
    }
}
