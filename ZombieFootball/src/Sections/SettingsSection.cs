/*
 * Drives the settings menu. The constructor fills the audio, music and vibration selectors from
 * the current values, then wires up cancel and the graphics button. Volume changes take effect at
 * once through Audio. The vibration choice is only written to Gamepad in Apply, which also saves
 * the config. Each exit path shown (layout or group cancel, interacting with a selector, or the
 * graphics button) runs Apply before choosing the next section, so leaving always saves.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Quasar;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Game;
using Quasar.Global;
using Quasar.Language;
using Quasar.Input;
using Quasar.GUI.Controls.GroupControls;
using ZombieFootball.Config;

namespace ZombieFootball.Sections
{
    class SettingsSection : GUISection
    {
        #region Properties

        /// <summary>
        /// Control paths are the group name, a slash and the control name, for example
        /// MainMenuGroup/Audio.
        /// </summary>
        const String MainGroup = "MainMenuGroup";

        const String AudioVolumeSelector = MainGroup + "/" + "Audio";
        const String MusicVolumeSelector = MainGroup + "/" + "Music";

        const String VibrationSelector = MainGroup + "/" + "Vibration";

        const String GraphicsButton = MainGroup + "/" + "Graphics";

        #endregion

        public SettingsSection() : base(ExtendedGameState.Settings, "Settings")
        {
            this.FillVolumes();
            this.FillVibration();

            this.Layout.OnCancel += OnCancel;
            (this.Layout.GetControl(GraphicsButton) as Button).OnInteraction += graphicsButton_OnInteraction;

            // Cancel from the main group, like cancel from the layout, ends in GoBack.
            this.RegisterGroupCancelEvent(MainGroup, OnCancel);
        }

        void graphicsButton_OnInteraction(Button button, PlayerIndex whoPressed)
        {
            // Settings are applied and saved before switching to the graphics settings section.
            this.Apply();

            Engine.Game.NextGameSection = new GraphicsSettingsSection();
        }

        private void FillVibration()
        {
            Selector selector = this.Layout.GetControl(VibrationSelector) as Selector;
            // Interacting with the selector, as opposed to changing its value, leaves the section
            // through OnCancel.
            selector.OnInteraction += this.OnCancel;

            selector.addOption(0, LanguageManager.Texts["OFF"]);
            selector.addOption(1, LanguageManager.Texts["ON"]);

            // OnChange is subscribed only after CurrentOption is loaded, so loading the saved
            // value never reaches OnVibrationChange.
            selector.CurrentOption = GameConfig.VibrationEnabled ? 1 : 0;
            selector.OnChange += this.OnVibrationChange;
        }

        private void OnVibrationChange(Selector selectorChanged, System.Int32 selection, System.String value)
        {
            // Switching to ON gives a short test pulse, but only when exactly one player index is
            // registered; with none or several, nothing vibrates.
            if (selection == 1 && InputManager.PlayerIndices.Count == 1)
                Gamepad.Instance(InputManager.PlayerIndices[0]).vibrateFor(0.4f, 0.4f, 333);
        }

        private void FillVolumes()
        {
            Selector audioVolumeSelector = this.Layout.GetControl(AudioVolumeSelector) as Selector;
            audioVolumeSelector.OnInteraction += this.OnCancel;
            if (audioVolumeSelector == null)
                return;
            Selector musicVolumeSelector = this.Layout.GetControl(MusicVolumeSelector) as Selector;
            musicVolumeSelector.OnInteraction += this.OnCancel;
            if (musicVolumeSelector == null)
                return;

            // Eleven options, 0 to 10, labelled 0% to 100% in steps of 10; the option index is the
            // volume in tenths.
            for (int i = 0; i <= 10; i++)
            {
                audioVolumeSelector.addOption(i, (i * 10).ToString() + "%");
                musicVolumeSelector.addOption(i, (i * 10).ToString() + "%");
            }

            // The cast truncates, so a volume of 0.35 selects option 3 (30%).
            audioVolumeSelector.CurrentOption = (int)(Audio.SoundVolume * 10);
            musicVolumeSelector.CurrentOption = (int)(Audio.MusicVolume * 10);

            audioVolumeSelector.OnChange += this.SetAudioVolume;
            musicVolumeSelector.OnChange += this.SetMusicVolume;
        }

        private void OnCancel(Button buttonPressed, PlayerIndex whoPressed)
        {
            this.GoBack();
        }

        private void SetAudioVolume(Selector selectorChanged, Int32 selection, System.String value)
        {
            // Option 7 becomes a volume of 0.7.
            Audio.SoundVolume = (selection * 0.1f);
        }

        private void SetMusicVolume(Selector selectorChanged, Int32 selection, System.String value)
        {
            Audio.MusicVolume = (selection * 0.1f);

            // The media player volume is only pushed while the game has control of playback;
            // otherwise only the stored value changes.
            if (MediaPlayer.GameHasControl)
                MediaPlayer.Volume = Audio.MusicVolume;
        }

        private bool OnCancel(Quasar.GUI.Controls.Group g, Microsoft.Xna.Framework.PlayerIndex whoPressed)
        {
            this.GoBack();
            return true;
        }

        private bool OnCancel(Quasar.GUI.Layout layout, Microsoft.Xna.Framework.PlayerIndex whoPressed)
        {
            this.GoBack();
            return true;
        }

        public override void MainLoop()
        {
            // Presence is set on every frame, before the base loop runs.
            Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.VisiSettings);

            base.MainLoop();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        private void Apply()
        {
            Selector vibrationSelector = this.Layout.GetControl(VibrationSelector) as Selector;
            // Vibration is stored here rather than in OnVibrationChange, so it only takes effect
            // when the section is left.
            Gamepad.VibrationEnabled = vibrationSelector.CurrentOption == 1;

            GameConfig.SaveConfig();
        }

        private void GoBack()
        {
            this.Apply();

            // Apply runs first, so the settings are saved before the menu switches to the extras
            // section.
            Engine.Game.NextGameSectionId = MenuSectionIds.Extras;
        }
    }
}
