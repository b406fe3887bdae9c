/*
 * Builds a game-over results screen as a tree of child elements: a splat title, a centred
 * place-text node, a results panel of label and value rows, and a tip item. The constructor lays
 * out the panel and hides it. Show records the start time, plays the sound and fills the values
 * from the current arcade game, the stage timer, shop money and the score ranking. DoUpdate then
 * times a sequence from that moment. For 3000 ms the title phase shows; after that the panel and
 * tip appear and menu inputs raise OnConfirm. Show must run before the node is visible, since
 * every timing is measured from showTime.
 */
using System;
using Quasar.Items;
using Quasar;
using Quasar.Global;
using Quasar.GameUtils;
using Quasar.GameUtils.Game;
using Quasar.Textures;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.GameUtils.Meshes;
using Quasar.Input;
using Quasar.Audios;
using Microsoft.Xna.Framework;
using Quasar.Language;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Template;

using ZombieFootball.Logic.Mode.Arcade;
using ZombieFootball.Logic;
using ZombieFootball.Scenes;
using ZombieFootball.Scores;

namespace ZombieFootball.Items.Game.HUD
{
	class ArcadeResultsNode : Element
	{
		/// <summary>
		/// The action is any finish action: Continue, Retry or Shop.
		/// </summary>
		public  delegate void FinishConfirmation (HUDScene.EFinishAction action);
		/// <summary>
		/// Raised from DoUpdate for each action input read after the 3000 ms delay; with no
		/// subscriber, no input is read at all, including the notify input.
		/// </summary>
		public event FinishConfirmation OnConfirm;
		
		/// <summary>
		/// Value meshes written by Show; each is right-aligned at x 275 on the same y as its
		/// left-aligned label built in the constructor.
		/// </summary>
		private TextMesh score;
		private TextMesh elapsedTime;
		private TextMesh enemiesKilled;
		private TextMesh maxLevel;
		private TextMesh totalMoney;
		/// <summary>
		/// Created only in ArcadeSolo mode and left null otherwise, which Show checks before
		/// writing a rank.
		/// </summary>
		private TextMesh worldRanking;
		private TextMesh buttonsText;
		private SimpleAudio gameOverAudio;


		/// <summary>
		/// Its timer supplies the elapsed play time, while Timer.DefaultTimer drives the reveal
		/// sequence.
		/// </summary>
		private Stage stage;
		public ArcadeResultsNode (Stage stage)
		{
			this.stage = stage;
			
			gameOverSplat = new SplatItem (new Vector2 (275, 64), GameTemplate.TitleFont, TextureManager.Textures ["GUI/Menu_SelectedItem"]);
			gameOverSplat.Text = "GAME_OVER_TITLE".Translate ();
			gameOverSplat.DoSplat ();
			gameOverSplat.Duration = 3000;
			addChild (gameOverSplat);

			finishPlaceNode = new Element ();
			finishPlace = new TextMesh (GameTemplate.TitleFont, new TextDrawProperties (1.0f, Vector2.Zero, HorizontalAlignment.Center), 40);
			finishPlace.Diffuse = GameTemplate.TitleColor;
			finishPlaceNode.Transform.Translation = new Vector3 (0, 0, 0);
			finishPlaceNode.addChild (new RenderItem (finishPlace));
			addChild (finishPlaceNode);
			
			scoreChartItem = new RenderItem ();
			// Rows step down by 50 from y 165 to -85, with labels at x -275, values at x 275 and
			// the buttons line at y -150.
			HUDRectangle bg = new HUDRectangle (new Vector2 (600, 400));
			scoreChartItem.addMesh (bg);

			TextMesh tm = new TextMesh (GameTemplate.StandardFont, new TextDrawProperties (1.0f, new Vector2 (-275, 165), HorizontalAlignment.Left), 40);
			tm.Text = "ELAPSED_TIME".Translate ();
			scoreChartItem.addMesh (tm);

			tm = new TextMesh (GameTemplate.StandardFont, new TextDrawProperties (1.0f, new Vector2 (-275, 115), HorizontalAlignment.Left), 40);
			tm.Text = "WAVE".Translate ();
			scoreChartItem.addMesh (tm);

			tm = new TextMesh (GameTemplate.StandardFont, new TextDrawProperties (1.0f, new Vector2 (-275, 65), HorizontalAlignment.Left), 40);
			tm.Text = "ENEMIES_KILLED".Translate ();
			scoreChartItem.addMesh (tm);
			
			tm = new TextMesh (GameTemplate.StandardFont, new TextDrawProperties (1.0f, new Vector2 (-275, 15), HorizontalAlignment.Left), 40);
			tm.Text = "TOTAL_MONEY".Translate ();
			scoreChartItem.addMesh (tm);

			// In other modes there is no ranking row, so the y -35 slot between money and score
			// stays empty.
			if (GameManager.GameMode == (int)ZombieFootball.Logic.Mode.GameMode.ArcadeSolo) {
				tm = new TextMesh (GameTemplate.StandardFont, new TextDrawProperties (1.0f, new Vector2 (-275, -35), HorizontalAlignment.Left), 40);
				tm.Text = "WORLD_RANKING".Translate ();
				scoreChartItem.addMesh (tm);
			}

			tm = new TextMesh (GameTemplate.StandardFont, new TextDrawProperties (1.0f, new Vector2 (-275, -85), HorizontalAlignment.Left), 40);
			tm.Text = "SCORE".Translate ();
			tm.Diffuse = GameTemplate.DialogTitleColor;
			scoreChartItem.addMesh (tm);


			elapsedTime = new TextMesh (GameTemplate.StandardFont, new TextDrawProperties (1.0f, new Vector2 (275, 165), HorizontalAlignment.Right), 40);
			scoreChartItem.addMesh (elapsedTime);

			maxLevel = new TextMesh (GameTemplate.StandardFont, new TextDrawProperties (1.0f, new Vector2 (275, 115), HorizontalAlignment.Right), 40);
			scoreChartItem.addMesh (maxLevel);
			
			enemiesKilled = new TextMesh (GameTemplate.StandardFont, new TextDrawProperties (1.0f, new Vector2 (275, 65), HorizontalAlignment.Right), 40);
			scoreChartItem.addMesh (enemiesKilled);

			totalMoney = new TextMesh (GameTemplate.StandardFont, new TextDrawProperties (1.0f, new Vector2 (275, 15), HorizontalAlignment.Right), 40);
			scoreChartItem.addMesh (totalMoney);

			if (GameManager.GameMode == (int)ZombieFootball.Logic.Mode.GameMode.ArcadeSolo) {
				worldRanking = new TextMesh (GameTemplate.StandardFont, new TextDrawProperties (1.0f, new Vector2 (275, -35), HorizontalAlignment.Right), 40);
				scoreChartItem.addMesh (worldRanking);
			}
			
			score = new TextMesh (GameTemplate.StandardFont, new TextDrawProperties (1.0f, new Vector2 (275, -85), HorizontalAlignment.Right), 50);
			score.Diffuse = GameTemplate.DialogTitleColor;
			scoreChartItem.addMesh (score);

			buttonsText = new TextMesh (GameTemplate.StandardFont, new TextDrawProperties (1.0f, new Vector2 (275, -150), HorizontalAlignment.Right), 60, true);
			scoreChartItem.addMesh (buttonsText);
			
			// Lifts the whole panel, background and rows, by 80 units.
			scoreChartItem.Transform.Translation = new Vector3 (0, 80, 0);
			addChild (scoreChartItem);
			
			// Kept hidden until DoUpdate reveals it after the wait.
			scoreChartItem.Visible = false;

			tipItem = new TipItem ();
			tipItem.Transform.Translation = new Vector3 (0, -250, 0);
			addChild (tipItem);
			tipItem.Visible = false;

			gameOverAudio = new SimpleAudio (SoundEffectManager.SoundEffects ["RoundDead"]);
		}

		private SplatItem gameOverSplat;
		private TipItem tipItem;
		private RenderItem scoreChartItem;
		private TextMesh finishPlace;
		private Element finishPlaceNode;

		/// <summary>
		/// DefaultTimer time of the last Show call; it is 0 until Show runs.
		/// </summary>
		private long showTime;
		public void Show ()
		{
			showTime = Timer.DefaultTimer.TotalTime;
			gameOverAudio.Start ();

			gameOverSplat.Text = "GAME_OVER_TITLE".Translate ();
			gameOverSplat.DoSplat ();
			
			// The explicit cast throws InvalidCastException if the current game is not
			// ArcadeGameData.
			ArcadeGameData gameData = (ArcadeGameData)GameManager.CurrentGame;
			
			score.Text = GameMath.LongToString (gameData.Score.Score, "#,0");
			
			// Converts the stage timer to whole seconds, clamping a negative time to 0; with the
			// untranslated pattern, 125,400 ms gives 125 s, shown as 02:05.
			long secs = stage.Timer.TotalTime / 1000;
			secs = Math.Max (0, secs);
			elapsedTime.Text = string.Format ("{0:00}:{1:00}".Translate (), secs / 60, secs % 60);
			
			// Shown as CurrentWave + 1, so a stored 0 displays as 1.
			maxLevel.Text = GameMath.IntToString (gameData.CurrentWave + 1);
			enemiesKilled.Text = GameMath.IntToString (gameData.EnemiesKilled, "#,0");
			totalMoney.Text = GameMath.IntToString (ShopManager.Instance.Money, "#,0");
			
			if (worldRanking != null) {
				if (PlatformInterface.Instance.IsTrial) {
					worldRanking.Text = "TRIAL_MODE".Translate ();
				} else {
					// One is added to the position PositionForScore returns over all periods, so a
					// returned 0 shows as 1 with its ordinal suffix.
					int position = GameScoreManager.Instance.ScoreOrganizer.PositionForScore (gameData.Score.Score, Quasar.GameUtils.Scores.ScorePeriod.All) + 1;
					worldRanking.Text = GameMath.IntToString (position, "#,0") + GameMath.OrdinalFor (position);
				}
			}

			// Clearing the builder lets repeated Show calls rebuild the prompt instead of
			// appending to the old one.
			buttonsText.StringBuilder.Length = 0;
			// Each prompt is a glyph followed by its label: Interact before RETRY, Cancel before
			// EXIT (which DoUpdate maps to Continue), Secondary before SHOP.
			buttonsText.StringBuilder.Append (InputManager.GetInputGlyph (InputManager.MenuInputCodes.Interact));
			buttonsText.StringBuilder.Append ("RETRY".Translate ());
			buttonsText.StringBuilder.Append ("  ");
			buttonsText.StringBuilder.Append (InputManager.GetInputGlyph (InputManager.MenuInputCodes.Cancel));
			buttonsText.StringBuilder.Append ("EXIT".Translate ());
			buttonsText.StringBuilder.Append ("  ");
			buttonsText.StringBuilder.Append (InputManager.GetInputGlyph (InputManager.MenuInputCodes.Secondary));
			buttonsText.StringBuilder.Append ("SHOP".Translate ());
			// The notify prompt depends only on HasMessaging, while DoUpdate also requires
			// ArcadeSolo before acting on it.
			if (PlatformInterface.Instance.HasMessaging)
			{
				buttonsText.StringBuilder.Append ("  ");
				buttonsText.StringBuilder.Append (InputManager.GetInputGlyph (InputManager.MenuInputCodes.Terciary));
				buttonsText.StringBuilder.Append ("NOTIFY_FRIENDS_SHORT".Translate ());
			}
		}

		/// <summary>
		/// Does nothing of its own while hidden. Otherwise the time since showTime picks the phase:
		/// title before 3000 ms, results after.
		/// </summary>
		protected override void DoUpdate ()
		{
			if (Visible) {
				long totalTime = Timer.DefaultTimer.TotalTime;
				uint waitTime = 3000;
				if (totalTime - this.showTime > waitTime) {
					this.scoreChartItem.Visible = true;
					this.tipItem.Visible = true;
					this.finishPlaceNode.Visible = false;
					this.gameOverSplat.Visible = false;
				} else {
					this.scoreChartItem.Visible = false;
					this.tipItem.Visible = false;
					this.finishPlaceNode.Visible = true;
					int wait = 125;
					if (totalTime - this.showTime > wait) {
						this.finishPlaceNode.Transform.Scale = Vector3.One;
					} else {
						// For the first 125 ms the place node scales from 2 toward 1 with fraction
						// t = elapsed / 125; for example, 62 ms gives t of about 0.5.
						this.finishPlaceNode.Transform.Scale = new Vector3 (GameMath.Interpolate (2, 1, (float)(totalTime - this.showTime) / wait));
					}
				}

				// The same strict 3000 ms test as above. Before it passes, the buttons stay at
				// alpha 0 and no input is read.
				if (Timer.DefaultTimer.TotalTime > showTime + waitTime) {
					this.buttonsText.Diffuse = Vector3.One;
					this.buttonsText.Alpha = 1.0f;
					if (OnConfirm != null) {
						// Each action is read from the input whose glyph Show puts before its
						// prompt. Several actions can fire in one frame if several inputs read
						// true.
						if (InputManager.MenuCancel ()) {
							OnConfirm (HUDScene.EFinishAction.Continue);
						}

						if (InputManager.MenuInteract ()) {
							OnConfirm (HUDScene.EFinishAction.Retry);
						}

						if (InputManager.MenuSecondary ()) {
							OnConfirm (HUDScene.EFinishAction.Shop);
						}
						
						if (PlatformInterface.Instance.HasMessaging && GameManager.GameMode == (int)ZombieFootball.Logic.Mode.GameMode.ArcadeSolo) {
							PlayerIndex playerIndex = PlayerIndex.One;
							// Scores are sent for whichever player index pressed the input.
							if (InputManager.MenuTerciary (out playerIndex)) {
								GameScoreManager.Instance.ScoreOrganizer.NotifyScores (playerIndex);
							}
						}
					}
				} else {
					this.buttonsText.Alpha = 0;
				}
			}

			// Runs whether or not the node is visible.
			base.DoUpdate ();
		}

		public override void Dispose ()
		{
			// Nulling the field after disposing makes a second Dispose skip the audio.
			if (gameOverAudio != null) {
				gameOverAudio.Dispose ();
			}
			gameOverAudio = null;
			base.Dispose ();
		}
	}
}
