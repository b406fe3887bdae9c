using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Meshes.Text;
using Quasar.Global;

using Quasar.GameUtils;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Sections;

using Quasar.Language;

using ZombieFootball.Config;

namespace ZombieFootball.Sections
{
	/// <summary>
	/// Settings screen with four selectors. Every way out (cancel, or pressing any selector) goes
	/// through GoBack, which applies and saves the values.
	/// </summary>
	class GraphicsSettingsSection : GUISection
	{
		const string MainGroup = "MainMenuGroup";
		const string ResolutionSelector = MainGroup + "/ScreenSize";
		const string VSyncSelector = MainGroup + "/VSync";
		const string AntialiasSelector = MainGroup + "/Antialias";
		const string FullscreenSelector = MainGroup + "/Fullscreen";

		public GraphicsSettingsSection() : base(ExtendedGameState.Graphics, "Graphics")
		{
			// fill resolutions
			FillResolutions();

			// fullscreen option
			FillFullscreen();

			// vsync option
			FillVSync();

			// antialias option
			FillAntialias();

			// respond to back button
			Layout.OnCancel += OnCancel;
			// Cancel from the whole layout and from the main group both end in GoBack, so the
			// settings are applied either way.
			RegisterGroupCancelEvent(MainGroup, OnCancel);
		}

		private void FillVSync()
		{
			// set the correct vertical sync value
			Selector vSyncsel = Layout.GetControl(VSyncSelector) as Selector;
			// Pressing the selector itself also leaves the screen, the same as cancel.
			vSyncsel.OnInteraction += OnCancel;

			// fill options with offon settings
			vSyncsel.addOption(0, LanguageManager.Texts["OFF"]);
			// Option 0 means off and 1 means on. Apply reads CurrentOption == 1 as enabled, so
			// these ids must stay in step with it.
			vSyncsel.addOption(1, LanguageManager.Texts["ON"]);

			// set the correct vertical sync value
			vSyncsel.CurrentOption = GameConfig.Graphics.VSync ? 1 : 0;
		}

		private void FillAntialias()
		{
			// set the correct antialiasing  value
			Selector antialiassel = Layout.GetControl(AntialiasSelector) as Selector;
			antialiassel.OnInteraction += OnCancel;

			// fill options with offon settings
			antialiassel.addOption(0, LanguageManager.Texts["OFF"]);
			antialiassel.addOption(1, LanguageManager.Texts["ON"]);

			// set the correct antialiasing value
			antialiassel.CurrentOption = GameConfig.Graphics.Antialiasing ? 1 : 0;
		}

		private void FillFullscreen()
		{
			// set the correct fullscreen value
			Selector fullsel = Layout.GetControl(FullscreenSelector) as Selector;
			fullsel.OnInteraction += OnCancel;

			// fill options with offon settings
			fullsel.addOption(0, LanguageManager.Texts["OFF"]);
			fullsel.addOption(1, LanguageManager.Texts["ON"]);

			// set the correct fullscreen value
			fullsel.CurrentOption = GameConfig.Graphics.Fullscreen ? 1 : 0;
		}

		/// <summary>
		/// Option indices follow the enumeration order of SupportedDisplayModes for Color. Apply
		/// walks the same list to turn the index back into a size, so both loops must enumerate
		/// identically.
		/// </summary>
		private void FillResolutions()
		{
			// get the selector
			Selector resolutionsel = Layout.GetControl(ResolutionSelector) as Selector;
			resolutionsel.OnInteraction += OnCancel;

			// fill in the supported resolutions
			int nextIndex = 0;

			int width = GameConfig.Graphics.ScreenWidth;
			int height = GameConfig.Graphics.ScreenHeight;

			foreach (DisplayMode mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes[SurfaceFormat.Color])
			{
				resolutionsel.addOption(nextIndex++, String.Format("{0}x{1}", mode.Width, mode.Height));

				// If several modes share the configured size, the last match wins. If none match,
				// this loop leaves the current option unchanged.
				if (mode.Width == width && mode.Height == height)
				{
					// nextIndex was already incremented by addOption above, so the option just
					// added is nextIndex - 1.
					resolutionsel.CurrentOption = nextIndex - 1;
				}
			}
		}

		private void OnCancel(Button buttonPressed, PlayerIndex whoPressed)
		{
			GoBack();
		}

		private bool OnCancel(Group g, PlayerIndex whoPressed)
		{
			GoBack();
			return true;
		}

		private bool OnCancel(Layout layout, PlayerIndex whoPressed)
		{
			GoBack();
			return true;
		}

		/// <summary>
		/// Applies the graphics settings and saves their states into the configuration object.
		/// It does not "go live" until the game restarts.
		/// </summary>
		/// <returns>Whether they need a game restart in order to be applied.</returns>
		private bool Apply()
		{
			bool needsRestart = false;

			// set the correct resolution
			Selector resolutionsel = Layout.GetControl(ResolutionSelector) as Selector;

			int resOption = resolutionsel.CurrentOption;
			int modeIndex = 0;
			foreach (DisplayMode mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes[SurfaceFormat.Color])
			{
				// Example: resOption 2 picks the third enumerated mode. If the index is past the
				// last mode, the resolution stays as configured.
				if (modeIndex == resOption)
				{
					if (GameConfig.Graphics.ScreenWidth == mode.Width && GameConfig.Graphics.ScreenHeight == mode.Height)
					{
						// The same size as the stored one does not by itself require a restart.
						break;
					}

					needsRestart = true;
					GameConfig.Graphics.ScreenWidth = mode.Width;
					GameConfig.Graphics.ScreenHeight = mode.Height;
					break;
				}

				modeIndex++;
			}

			// set the correct fullscreen value
			Selector fullsel = Layout.GetControl(FullscreenSelector) as Selector;
			bool fs = fullsel.CurrentOption == 1;
			if (GameConfig.Graphics.Fullscreen != fs)
			{
				needsRestart = true;
				GameConfig.Graphics.Fullscreen = fs;
			}

			// set the correct vertical sync value
			Selector vSyncsel = Layout.GetControl(VSyncSelector) as Selector;
			bool vsync = vSyncsel.CurrentOption == 1;
			if (GameConfig.Graphics.VSync != vsync)
			{
				needsRestart = true;
				GameConfig.Graphics.VSync = vsync;
			}

			// set the correct antialiasing value
			Selector antialiassel = Layout.GetControl(AntialiasSelector) as Selector;
			bool antialias = antialiassel.CurrentOption == 1;
			if (GameConfig.Graphics.Antialiasing != antialias)
			{
				needsRestart = true;
				GameConfig.Graphics.Antialiasing = antialias;
			}

			// save into configuration file
			GameConfig.SaveConfig();

			// The config is saved on every call, even when nothing changed. The flag only decides
			// whether the restart dialog appears.
			return needsRestart;
		}

		private void GoBack()
		{
			if (Apply())
			{
				// Both dialog answers lead back to the main menu through OnGraphicsMessage. The
				// new values are already saved at this point.
				Layout.ShowDialog(LanguageExtender.Translate("WARNING"), LanguageExtender.Translate("GRAPHICS_RESTART_MESSAGE"), DialogOptions.OkNo, OnGraphicsMessage);
			}
			else
			{
				BaseGame.Instance.NextGameSectionId = MenuSectionIds.Main;
			}
		}

		private void OnGraphicsMessage(DialogResult result, PlayerIndex whoPressed)
		{
			BaseGame.Instance.NextGameSectionId = MenuSectionIds.Main;
		}

		public override void MainLoop()
		{
			Player.SetPresence(GamerPresenceMode.InMenuGraphics);
			base.MainLoop();
		}
	}
}
