/*
 * The main menu screen. The constructor wires the buttons to their handlers, adds a profile label,
 * and shows the trial notice once per run using a static flag. Each MainLoop sets main-menu
 * presence, removes the unlock button when the game is no longer a trial or the platform cannot
 * unlock, and opens a name prompt on the secondary menu input when no dialog is showing. Play,
 * Shop and Extras bind the pressing player's input index before choosing the next section, and
 * Play also sets up and starts a solo game first. The name dialog's result signs the player in or
 * out on the neutral platform, refreshes the label and saves the config.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.Elements.Cameras;
using Quasar.GameUtils;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using Quasar.Items;
using Quasar.Language;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Sections;
using Quasar.Global;
using Quasar.GameUtils.Neutral.Game;
using ZombieFootball.Config;
using ZombieFootball.Logic.Mode.Arcade;
using ZombieFootball.Logic.Mode.Arcade.Solo;
using Quasar.GameUtils.Awards;

namespace ZombieFootball.Sections
{
    class MainMenuSection : GUISection
    {
        private long startTime;
        private Label userLabel;
        /// <summary>
        /// Set once the unlock button has been handled. While SupportsUnlock is false, the check
        /// still runs on every loop, and the GetControl null check guards the repeated removal.
        /// </summary>
        bool purchaseButtonRemoved;

        const string PlayButton = "MainMenuGroup/Play";
        const string ShopButton = "MainMenuGroup/Shop";
        const string ExtrasButton = "MainMenuGroup/Extras";
        const string UnlockButton = "MainMenuGroup/Unlock";
        const string ExitButton = "MainMenuGroup/Exit";

        /// <summary>
        /// Static, so the trial notice appears only once per run, not each time this section is
        /// built.
        /// </summary>
        static bool shownTrialMessage = false;

        public MainMenuSection() : base(MenuSectionIds.Main, "MainMenu")
        {
            // Clears the stored input indices. Play, Shop and Extras set the pressing player's
            // index again.
            InputManager.ClearIndices();

            RegisterButtonEvent(ExitButton, ExitButtonClick);
            RegisterButtonEvent(PlayButton, PlayButtonClick);
            RegisterButtonEvent(ShopButton, ShopButtonClick);
            RegisterButtonEvent(ExtrasButton, ExtrasButtonClick);
            RegisterButtonEvent(UnlockButton, PurchaseButtonClick);

            userLabel = new Label(Layout)
            {
                Position = new Vector2(Camera2D.PseudoBackBufferWidth * 0.4f - 160, -Camera2D.PseudoBackBufferHeight * 0.4f + 50),
                Size = new Vector2(320, 48),
            };

            Layout.AddControl(userLabel);
            UpdateUserLabelText();

            Layout.OnCancel += OnCancel;

            startTime = Timer.DefaultTimer.TotalTime;

            // Trial status is read only once, in the constructor. Later status changes are handled
            // in MainLoop through CheckPurchaseButton.
            if (PlatformInterface.Instance.IsTrial && !shownTrialMessage)
            {
                Layout.ShowMessage(LanguageExtender.Translate("TRIAL_MODE_TITLE"), 

                    string.Format(LanguageExtender.Translate("TRIAL_MODE_INFO_{0}"), LanguageExtender.Translate("GAME_TITLE_LOWCASE")));

                shownTrialMessage = true;
            }
        }

        public override void InitSection()
        {
            // Clears GameManager before base initialisation whenever this section is initialised.
            GameManager.Clear();

            base.InitSection();
        }

        bool OnCancel(Layout layout, Microsoft.Xna.Framework.PlayerIndex whoPressed)
        {
            // Cancel opens the same yes/no exit prompt as the Exit button. Returning true reports
            // the cancel to the layout as handled.
            PromptExit(whoPressed);

            return true;
        }

        void ExitButtonClick(Button button, Microsoft.Xna.Framework.PlayerIndex whoPressed)
        {
            PromptExit(whoPressed);
        }

        void PromptExit(PlayerIndex whoPressed)
        {
            Layout.ShowDialog(LanguageManager.Texts["EXIT"], LanguageManager.Texts["EXIT_PROMPT"],
                DialogOptions.YesNo, OnExitDialog);
        }

        void ExtrasButtonClick(Button button, Microsoft.Xna.Framework.PlayerIndex whoPressed)
        {
            InputManager.SetIndex(whoPressed);
            Engine.Game.NextGameSectionId = MenuSectionIds.Extras;
        }

        void OnExitDialog(DialogResult result, Microsoft.Xna.Framework.PlayerIndex whoPressed)
        {
            // Only Yes ends the game. Any other result just closes the dialog.
            if (result == DialogResult.Yes)
            {
                Engine.Game.FinishGame();
            }
        }

        void PlayButtonClick(Button button, Microsoft.Xna.Framework.PlayerIndex whoPressed)
        {
            // The setup must be set before StartGame. The switch to the Loading section comes
            // last.
            GameManager.SetSetup(new SoloGameConfig(whoPressed));

            InputManager.SetIndex(whoPressed);

            GameManager.StartGame();

            Engine.Game.NextGameSectionId = MenuSectionIds.Loading;

        }

        void ShopButtonClick(Button button, Microsoft.Xna.Framework.PlayerIndex whoPressed)
        {
            InputManager.SetIndex(whoPressed);
            AwardManager.Instance.UnlockAward(whoPressed, "window_shopping");

            Engine.Game.NextGameSectionId = MenuSectionIds.Shop;
        }

        void CheckPurchaseButton()
        {
            // The button is removed in two cases: the game is a full version and the button has
            // not yet been removed, or the platform cannot unlock at all. For example, a trial on
            // a platform that supports unlock keeps the button, and buying the game removes it on
            // the next loop.
            if ((!PlatformInterface.Instance.IsTrial && purchaseButtonRemoved == false) || PlatformInterface.Instance.SupportsUnlock == false)
            {
                // If the game is not a trial but the purchase button was not released
                Control c = Layout.GetControl(UnlockButton);
                
                if (c != null)
                {
                    UnRegisterButtonEvent(UnlockButton, PurchaseButtonClick);
                    Layout.Remove(UnlockButton);
                }

                purchaseButtonRemoved = true;
            }
        }

        void UpdateUserLabelText()
        {
            // The translated format takes the player one name as {0} and the input glyph for
            // showing the player card as {1}.
            userLabel.Text = String.Format(
                LanguageExtender.Translate("{1} PROFILE:{0}"),
                Player.GetPlayerName(PlayerIndex.One),
                InputManager.GetInputGlyph(InputManager.MenuInputCodes.ShowPlayerCard));
        }

        void OnUserNameEnd(TextInputDialogResult result, PlayerIndex who, string text)
        {
            // A cancelled dialog leaves sign-in, the label and the config unchanged.
            if (result == TextInputDialogResult.Ok)
            {
                // If we have text then try signing, else sign out
                if (text.Length > 0)
                {
                    ((NeutralPlatformInterface)PlatformInterface.Instance).SignIn(who, text);
                }
                else
                {
                    ((NeutralPlatformInterface)PlatformInterface.Instance).SignOut(who);
                }

                // The label and the saved config are refreshed only after the sign-in or sign-out
                // call.
                UpdateUserLabelText();

                GameConfig.SaveConfig();
            }
        }

        public void PurchaseButtonClick(Button button, PlayerIndex whoPressed)
        {
            // The layout is passed so the platform's purchase flow can use this screen.
            PlatformInterface.Instance.TryBuy(whoPressed, Layout);
        }

        protected override void initScenes()
        {
            base.initScenes();
        }

        protected override void initRenderProcesses()
        {
            base.initRenderProcesses();
        }

        public override void MainLoop()
        {
            // Presence is set again on every loop rather than once.
            Player.SetPresence(Quasar.GameUtils.Game.GamerPresenceMode.MainMenu);

            // Runs on every frame, so the unlock button disappears as soon as the trial state
            // changes.
            CheckPurchaseButton();

            // The IsDialogShown check stops repeated presses from stacking prompts. The field is
            // prefilled with the current name only when player one is signed in.
            if (InputManager.MenuSecondary() && !Layout.IsDialogShown)
            {
                Layout.ShowTextInput(
                    LanguageExtender.Translate("ENTER_YOUR_NAME"),
                    LanguageExtender.Translate("ENTER_YOUR_NAME_LONG"),
                    Player.IsSignedIn(PlayerIndex.One) ? Player.GetPlayerName(PlayerIndex.One) : "",
                    OnUserNameEnd);
            }

            base.MainLoop();
        }
    }
}
