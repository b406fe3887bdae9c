using System;
using System.Collections.Generic;
using System.Linq;
using Quasar;
using Quasar.Scenes;
using Quasar.GameUtils;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Logic.Mode;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ZombieFootball.Logic;
using ZombieFootball.Logic.Mode;
using ZombieFootball.Scenes;
using ZombieFootball.Template;
using Quasar.GUI;
using Quasar.Language;
using Quasar.Textures;
using Quasar.Render;
using ZombieFootball.Logic.Mode.Arcade;
using Quasar.GUI.Controls;
using Quasar.Input;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Global;
using Quasar.GameUtils.Storage;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Audio;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Game;

namespace ZombieFootball.Sections
{
    class StageSection : GameSection
    {
        const string UnlockButton = "MainMenuGroup/Unlock";
        StageScene scene;
        HUDScene HUDScene;
        Scene layoutScene;
        Stage stage;
        Layout pauseLayout;
        ANFinalScene finalPP;
        private bool purchaseButtonRemoved;
        private bool trialCausedPause;
        private bool guideCausedPause;

        public StageSection(Stage stage)
            : base((int)ExtendedGameTemplate.ZombieFootballSections.Stage)
        {
            StorageManager.Instance.SaveEnabled = false;
            GameManager.CurrentGame.OnStageFinished += OnStageFinished;

            this.stage = stage;
            stage.OnWaveStarted += OnWaveStarted;
            stage.OnWaveEnd += OnWaveEnd;
            stage.OnWaveStart += OnWaveStart;

            pauseLayout = Layout.Load("Pause");
            ((Group)pauseLayout.GetControl("MainMenuGroup")).OnCancel += OnResume;

            ((Quasar.GUI.Controls.GroupControls.Button)pauseLayout.GetControl(UnlockButton)).OnInteraction += PurchaseButtonClick;
            ((Quasar.GUI.Controls.GroupControls.Button)pauseLayout.GetControl("MainMenuGroup/Resume")).OnInteraction += OnResume;
            ((Quasar.GUI.Controls.GroupControls.Button)pauseLayout.GetControl("MainMenuGroup/Exit")).OnInteraction += OnExit;
            pauseLayout.OnCancel += OnResume;
        }

        void OnWaveStart(Stage s, int wave)
        {
#if !DEBUG
            Jukebox.Instance.Start();
#endif
        }

        void OnWaveEnd(Stage s, int wave)
        {
            Jukebox.Instance.Stop();
        }

        void OnWaveStarted(Stage s, int wave)
        {
            if (wave >= 5 && PlatformInterface.Instance.IsTrial)
            {
                InputManager.IgnoreIndices = false;
                trialCausedPause = true;
                ShowTrialDialog();
                stage.Pause();
            }
        }

        private void ShowTrialDialog()
        {
            if (PlatformInterface.Instance.SupportsUnlock)
            {
                pauseLayout.ShowDialog(LanguageManager.Texts["TRIAL_ENDED_TITLE"], string.Format(LanguageManager.Texts["TRIAL_ENDED_{0}_{1}"], InputManager.GetInputGlyph(InputManager.MenuInputCodes.Select), InputManager.GetInputGlyph(InputManager.MenuInputCodes.Back)), DialogOptions.OkCancel, 1000, OnTrialModeDialog);
            }
            else
            {
                pauseLayout.ShowDialog(LanguageManager.Texts["TRIAL_ENDED_TITLE"], string.Format(LanguageManager.Texts["TRIAL_ENDED_{0}"], InputManager.GetInputGlyph(InputManager.MenuInputCodes.Select)), DialogOptions.Ok, 1000, OnTrialModeDialog);
            }
        }

        void OnTrialModeDialog(DialogResult result, PlayerIndex whoPressed)
        {
            if (PlatformInterface.Instance.SupportsUnlock && result == DialogResult.Ok)
            {
                PlatformInterface.Instance.TryBuy(whoPressed, pauseLayout);
            }
            else
            {
                ForceExit();
            }
        }

        private bool OnResume(Group group, PlayerIndex whoPressed)
        {
            Resume();
            return true;
        }

        private void Resume()
        {
            InputManager.ClearForcedPlayerIndex();
            stage.Resume();
        }

        private bool OnResume(Layout layout, PlayerIndex whoPressed)
        {
            Resume();
            return true;
        }

        private void OnResume(Quasar.GUI.Controls.GroupControls.Button buttonPressed, PlayerIndex whoPressed)
        {
            Resume();
        }

		public override void InitSection()
		{
			base.InitSection();
		}

        public void InitScenes()
        {
            scene = new StageScene(stage);
            AddScene(scene, true);

            HUDScene = new HUDScene(stage);
            HUDScene.OnFinishConfirm += OnFinishConfirm;
            AddScene(HUDScene, false);

            layoutScene = new LayoutScene(pauseLayout);
            AddScene(layoutScene, false);
        }

        public void InitRenderProcesses()
        {
            initRenderProcesses();
        }


        protected override void initScenes()
        {
        }

        protected override void initRenderProcesses()
        {
            RenderPass2D pp = ZombieFootballGame.AntialiasPass;
            pp.Clear();
            pp.MustClearColor = false;
            pp.MustClearDepth = true;
            pp.addSource(scene);

            AddExtraRenderProcess(new RenderProcess(pp));

            finalPP = new ANFinalScene(pp.RenderTarget, stage);
            AddScene(finalPP, false);

            mainRenderPass = new RenderPass2D(false);
            MainRenderPass.addSource(finalPP);
            MainRenderPass.addSource(HUDScene);
            MainRenderPass.addSource(layoutScene);
        }

        private void CheckPurchaseButton()
        {
            if ((!PlatformInterface.Instance.IsTrial && !purchaseButtonRemoved) || !PlatformInterface.Instance.SupportsUnlock)
            {
                Quasar.GUI.Control control = pauseLayout.GetControl(UnlockButton);
                if (control is Quasar.GUI.Controls.GroupControls.Button)
                {
                    ((Quasar.GUI.Controls.GroupControls.Button)control).OnInteraction -= PurchaseButtonClick;
                    pauseLayout.Remove(UnlockButton);
                }

                purchaseButtonRemoved = true;
            }
        }

        public void PurchaseButtonClick(Quasar.GUI.Controls.GroupControls.Button button, PlayerIndex whoPressed)
        {
            PlatformInterface.Instance.TryBuy(whoPressed, pauseLayout);
        }

        private void OnExit(Quasar.GUI.Controls.GroupControls.Button buttonPressed, PlayerIndex whoPressed)
        {
            pauseLayout.ShowDialog(LanguageExtender.Translate("EXIT"), LanguageExtender.Translate("EXIT_STAGE_PROMPT"), DialogOptions.OkCancel, OnExitConfirm);
        }

        private void OnExitConfirm(DialogResult result, PlayerIndex whoPressed)
        {
            if (result == DialogResult.Ok)
            {
                ForceExit();
            }
        }

        private void ForceExit()
        {
            InputManager.ClearForcedPlayerIndex();
            GameManager.CurrentGame.FinishStage();
            Finish(HUDScene.EFinishAction.Exit);
        }

        private void OnFinishConfirm(HUDScene.EFinishAction action)
        {
            Finish(action);
        }

        private void OnStageFinished(GameData data)
        {
            if (data != null)
            {
                Jukebox.Instance.Stop();
            }

            HUDScene.ShowResults();
        }

        private void Finish(HUDScene.EFinishAction action)
        {
            switch (GameManager.GameMode)
            {
                case (int)GameMode.ArcadeSolo:
                    switch (action)
                    {
                        case HUDScene.EFinishAction.Retry:
                            BaseGame.Instance.NextGameSectionId = (int)ExtendedGameTemplate.ZombieFootballSections.StageRetry;
                            break;
                        case HUDScene.EFinishAction.Continue:
                            BaseGame.Instance.NextGameSectionId = (int)ExtendedGameTemplate.ZombieFootballSections.End;
                            break;
                        case HUDScene.EFinishAction.Shop:
                            AwardManager.Instance.UnlockAward(stage.Player.Owner, "window_shopping");
                            BaseGame.Instance.NextGameSectionId = (int)ExtendedGameTemplate.ZombieFootballSections.Shop;
                            break;
                        default:
                            BaseGame.Instance.NextGameSectionId = (int)ExtendedGameTemplate.ZombieFootballSections.End;
                            break;
                    }
                    break;
            }
        }


        public override void MainLoop()
        {
            GameMode gameMode = (GameMode)GameManager.GameMode;
            switch (gameMode)
            {
                case GameMode.ArcadeSolo:
                    ArcadeGameData arcadeGameData = GameManager.CurrentGame as ArcadeGameData;
                    Quasar.GameUtils.Player.Player.SetPresence((Quasar.GameUtils.Game.GamerPresenceMode)PresenceModes.Arcade_Solo, (int)arcadeGameData.Score.Score);
                    break;
            }

            GameManager.CurrentGame.Update();
            HUDScene.Enabled = !stage.IsPaused;

            if (stage.IsPaused)
            {
                if (Jukebox.Instance.Volume != 0.5f)
                {
                    Jukebox.Instance.Volume = 0.5f;
                }

                    CheckPurchaseButton();

                    if (guideCausedPause && !Quasar.GameUtils.Game.PlatformInterface.Instance.IsGuideVisible)
                    {
                        guideCausedPause = false;
                        Resume();
                    }
                    else
                    {
                        pauseLayout.Update();
                    }

                    if (trialCausedPause && PlatformInterface.Instance.IsTrial && !pauseLayout.IsDialogShown)
                    {
                        ShowTrialDialog();
                    }
            }
            else
            {
                if (Jukebox.Instance.Volume != 1.0f)
                {
                    Jukebox.Instance.Volume = 1.0f;
                }

                ZombieFootball.Logic.Player player = stage.Player;

                if (player.InputGroup.IsPressed((int)ZombieFootball.Logic.Player.InputCodes.Pause))
                {
                    guideCausedPause = false;
                    InputManager.SetForcedPlayerIndex(player.Owner);
                    stage.Pause();
                }

                if (PlatformInterface.Instance.IsGuideVisible)
                {
                    guideCausedPause = true;
                    stage.Pause();
                }
            }

            layoutScene.Enabled = stage.IsPaused;
        }

        public override void Dispose()
        {
            StorageManager.Instance.SaveEnabled = true;

            Jukebox.Instance.Volume = 1.0f;
            Jukebox.Instance.Stop();

            if (GameManager.CurrentGame != null)
            {
                GameManager.CurrentGame.OnStageFinished -= OnStageFinished;
            }

            if (scene != null)
            {
                scene.Dispose();
            }
            scene = null;

            if (HUDScene != null)
            {
                HUDScene.Dispose();
            }

            if (GameManager.CurrentGame != null)
            {
                GameManager.CurrentGame.DisposeStage();
            }

            ZombieFootballGame.AntialiasPass.Clear();
            HUDScene = null;
            stage = null;
            base.Dispose();

            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }
    }
}
