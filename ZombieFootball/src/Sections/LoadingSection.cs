/*
 * Loading screen that runs a StageLoader control and hands the loaded section to the game. Loading
 * starts when the scenes are initialised. An interaction from the loader marks the result
 * accepted, starts the music and makes the loaded section the next one, while a load error returns
 * to the main menu. If this screen is disposed before that acceptance, it disposes the loaded
 * section itself.
 */
using System;
using Quasar.GUI;
using ZombieFootball.Template.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Language;
using Quasar.Scenes;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Textures;
using ZombieFootball.Template;
using Quasar.Elements.Cameras;
using Quasar.Global;
using Microsoft.Xna.Framework;
using Quasar.Input;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Audio;
using Quasar.GameUtils.Template.Controls;
using Quasar;
using ZombieFootball.Logic.Mode.Arcade;
using Quasar.GameUtils.Player;

namespace ZombieFootball.Sections
{
    class LoadingSection : GUISection
    {
        StageLoader loader;
        bool accepted;

        public LoadingSection()
            : base((int)StageSectionId.LoadingArcadeStage, new Quasar.GUI.Layout("", LanguageManager.Texts["LOADING_TITLE"], ExtendedGameTemplate.Template))
        {
            loader = new StageLoader(Layout);
            loader.NeedsUserConfirm = false;
            loader.LoadFinished += OnFinishLoad;
            loader.OnInteraction += OnInteraction;
            loader.LoadError += OnLoadError;

            Layout.AddControl(loader);
        }

        private void OnInteraction()
        {
            accepted = true;
            Jukebox.Instance.Start();
            // The cast assumes LoadedSection is a GameSection.
            Engine.Game.NextGameSection = (GameSection)loader.LoadedSection;
        }

        private void OnLoadError()
        {
            Engine.Game.GoToMainMenu();
        }

        private void OnFinishLoad()
        {
            Layout.Title = "LOAD_COMPLETE_TITLE".Translate();

            // Vibration happens only when the loader needs confirmation and vibration is enabled
            // in the config, on the gamepad of every player in the current setup.
            if (loader.NeedsUserConfirm && ZombieFootball.Config.GameConfig.VibrationEnabled)
            {
                foreach (PlayerIndex pIndex in GameManager.CurrentSetup.PlayerIndices)
                    Gamepad.Instance(pIndex).vibrateFor(0.4f, 0.4f, 333);
            }
        }

        protected override void initScenes()
        {
            // Loading begins before the base scene setup runs.
            loader.startLoading();
            base.initScenes();
        }

        public override void MainLoop()
        {
            Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.WaitingInLoadingMode);
            base.MainLoop();
        }

        public override void Dispose()
        {
            // After acceptance the game has been handed the loaded section, so it is disposed here
            // only when the player never accepted it.
            if (!accepted)
            {
                try
                {
                    if (loader.LoadedSection != null)
                        ((Quasar.GameUtils.Sections.Section)loader.LoadedSection).Dispose();
                }
                catch (Exception)
                {
                    // exception occurred because LoadedSection is not a section
                }

            }

            base.Dispose();
        }
    }
}
