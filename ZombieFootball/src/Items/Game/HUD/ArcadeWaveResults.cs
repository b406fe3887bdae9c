/*
 * Shows the results of each arcade wave as a two-phase HUD overlay. The constructor subscribes to
 * the wave-end event and builds a splash message and a results panel of five title and value rows,
 * then hides everything. OnWaveEnd writes the new values into the value meshes, stores the start
 * time, and shows the splash with a sound. DoUpdate compares the stage timer against that start
 * time on each frame. After one second it swaps the splash for the results panel, and after four
 * seconds it hides the panel.
 */
using System.Linq;
using System.Text;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Template;
using Quasar.Elements.Cameras;
using Quasar.Meshes.Text;
using Quasar.Scenes;
using Quasar.Global;
using Quasar;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Quasar.Language;
using Quasar.Audios;
using Quasar.Textures;
using ZombieFootball.Logic;
using ZombieFootball.Logic.Mode.Arcade;
using ZombieFootball.Template;

namespace ZombieFootball.Items.Game.HUD
{
    /// <summary>
    /// HUD element that shows a wave-ended splash, then the wave score breakdown, each time the
    /// arcade game raises OnWaveEnd.
    /// </summary>
    class ArcadeWaveResults : Element
    {
        /// <summary>
        /// Created once in the constructor and started again on every wave end, together with the
        /// splash.
        /// </summary>
        SimpleAudio endRoundSound;

        /// <summary>
        /// These two children are the two display phases; DoUpdate uses waveEndMessage.Visible
        /// alone to tell which phase is running.
        /// </summary>
        SplatItem waveEndMessage;
        RenderItem waveResults;

        /// <summary>
        /// The five value meshes are fields because OnWaveEnd rewrites their text; the title meshes
        /// stay local since their text never changes after construction.
        /// </summary>
        TextMesh timeSpent;
        TextMesh timeScore;
        TextMesh waveScore;
        TextMesh scoreFactor;
        TextMesh totalScore;

        /// <summary>
        /// Supplies the timer that both OnWaveEnd, when it stamps showTime, and DoUpdate, when it
        /// measures elapsed time, depend on.
        /// </summary>
        Stage stage;

        public ArcadeWaveResults(Stage stage)
        {
            this.stage = stage;

            // Assumes the current game is arcade; in any other mode the cast yields null and
            // subscribing throws.
            ArcadeGameData data = GameManager.CurrentGame as ArcadeGameData;
            data.OnWaveEnd += OnWaveEnd;

            waveEndMessage = new SplatItem(new Vector2(256, 64), GameTemplate.TitleFont, TextureManager.Textures["HUD/Splat"]);
            waveEndMessage.Text = "WAVE_ENDED".Translate();
            addChild(waveEndMessage);
            // Offset from the element's origin by a tenth of the pseudo back buffer height, so it
            // scales with that buffer size.
            waveEndMessage.Transform.Translation = new Vector3(0f, Camera2D.PseudoBackBufferHeight * 0.1f, 0f);

            waveResults = new RenderItem();

            TextMesh timeSpentTitle = createTitleText("TIME".Translate());
            // Rows sit at y offsets of 0.15, 0.075, 0, -0.075 and -0.15 of the height, each 0.075
            // apart; with a height of 720 that is 54 units per row.
            timeSpentTitle.Offset = new Vector2(-Camera2D.PseudoBackBufferWidth * 0.050f, +Camera2D.PseudoBackBufferHeight * 0.15f);
            waveResults.addMesh(timeSpentTitle);
            timeSpent = createScoreText();
            timeSpent.Offset = new Vector2(+Camera2D.PseudoBackBufferWidth * 0.15f, +Camera2D.PseudoBackBufferHeight * 0.15f);
            // Placeholder texts; OnWaveEnd overwrites every value before the panel is shown.
            timeSpent.Text = "30";
            waveResults.addMesh(timeSpent);
            TextMesh timeScoreTitle = createTitleText("TIME_SCORE".Translate());
            timeScoreTitle.Offset = new Vector2(-Camera2D.PseudoBackBufferWidth * 0.050f, +Camera2D.PseudoBackBufferHeight * 0.075f);
            waveResults.addMesh(timeScoreTitle);
            timeScore = createScoreText();
            timeScore.Offset = new Vector2(+Camera2D.PseudoBackBufferWidth * 0.15f, +Camera2D.PseudoBackBufferHeight * 0.075f);
            timeScore.Text = "30";
            waveResults.addMesh(timeScore);

            TextMesh waveScoreTitle = createTitleText("FINISH_SCORE".Translate());
            waveScoreTitle.Offset = new Vector2(-Camera2D.PseudoBackBufferWidth * 0.050f, 0);
            waveResults.addMesh(waveScoreTitle);
            waveScore = createScoreText();
            waveScore.Offset = new Vector2(+Camera2D.PseudoBackBufferWidth * 0.15f, 0);
            waveScore.Text = "30,000";
            waveResults.addMesh(waveScore);
            TextMesh scoreFactorTitle = createTitleText("WAVE_SCORE_MULTIPLIER".Translate());
            scoreFactorTitle.Offset = new Vector2(-Camera2D.PseudoBackBufferWidth * 0.050f, -Camera2D.PseudoBackBufferHeight * 0.075f);
            waveResults.addMesh(scoreFactorTitle);
            scoreFactor = createScoreText();
            scoreFactor.Offset = new Vector2(+Camera2D.PseudoBackBufferWidth * 0.15f, -Camera2D.PseudoBackBufferHeight * 0.075f);
            scoreFactor.Text = "30,000";
            waveResults.addMesh(scoreFactor);


            TextMesh totalScoreTitle = createTitleText("TOTAL_SCORE".Translate());
            totalScoreTitle.Offset = new Vector2(-Camera2D.PseudoBackBufferWidth * 0.050f, -Camera2D.PseudoBackBufferHeight * 0.15f);
            waveResults.addMesh(totalScoreTitle);
            totalScore = createScoreText();
            totalScore.Offset = new Vector2(+Camera2D.PseudoBackBufferWidth * 0.15f, -Camera2D.PseudoBackBufferHeight * 0.15f);
            totalScore.Text = "30,000";
            waveResults.addMesh(totalScore);

            addChild(waveResults);
            // The panel, the splash and the element all start hidden, so nothing draws until the
            // first wave end.
            waveResults.Visible = false;

            waveEndMessage.Visible = false;

            Visible = false;

            endRoundSound = new SimpleAudio(SoundEffectManager.SoundEffects["RoundEnd"]);
        }

        private TextMesh createTitleText(string text)
        {
            // Titles are right-aligned at negative x and scores at positive x, which forms two
            // columns about the centre.
            TextMesh message = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(HorizontalAlignment.Right), 30, false);
            message.Text = text;
            message.Diffuse = new Color(200, 0, 0).ToVector3();
            return message;
        }

        private TextMesh createScoreText()
        {
            // Value meshes are built differently from the titles: size 20 against 30, true against
            // false as the last argument, and no colour set.
            TextMesh message = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(HorizontalAlignment.Right), 20, true);
            return message;
        }

        private void OnWaveEnd(int wave, int time, int timeScore, int waveEndScore, float scoreFactor, int totalScore)
        {
            // Setting Length to zero empties the builder in place, so the new number replaces the
            // old one instead of being appended after it.
            this.timeSpent.StringBuilder.Length = 0;
            // time arrives in milliseconds and is shown as whole seconds, e.g. 45230 shows 45.
            this.timeSpent.StringBuilder.AppendNumber(time / 1000);
            this.timeScore.StringBuilder.Length = 0;
            // NumberGroup writes digit groups, which matches the placeholder format, for example
            // 30000 as 30,000.
            this.timeScore.StringBuilder.AppendNumber(timeScore, AppendNumberOptions.NumberGroup);
            this.waveScore.StringBuilder.Length = 0;
            this.waveScore.StringBuilder.AppendNumber(waveEndScore, AppendNumberOptions.NumberGroup);
            this.scoreFactor.StringBuilder.Length = 0;
            this.scoreFactor.StringBuilder.Append('x');
            // The multiplier is shown with one decimal, e.g. 1.5 as x1.5.
            this.scoreFactor.StringBuilder.AppendNumber(scoreFactor, 1, AppendNumberOptions.None);
            this.totalScore.StringBuilder.Length = 0;
            this.totalScore.StringBuilder.AppendNumber(totalScore, AppendNumberOptions.NumberGroup);

            // The splash is made visible before showTime is stamped, and DoUpdate reads it first,
            // so each wave end restarts from the splash phase.
            waveEndMessage.Visible = true;
            // Both display phases are timed from this moment.
            showTime = stage.Timer.TotalTime;
            waveEndMessage.DoSplat();
            Visible = true;
            endRoundSound.Start();
        }

        /// <summary>
        /// Written only by OnWaveEnd and read only by DoUpdate. Until the first wave end it is
        /// never read, because the element is still hidden.
        /// </summary>
        long showTime;

        protected override void DoUpdate()
        {
            // Both timed checks sit behind this test, so before the first wave end no timer
            // comparison is made.
            if (Visible)
            {
                if (waveEndMessage.Visible)
                {
                    // The splash shows for the first second, then the results replace it.
                    if (stage.Timer.TimeSince(showTime) > 1000)
                    {
                        waveEndMessage.Visible = false;
                        waveResults.Visible = true;
                    }
                }
                else
                {
                    // At 4 seconds the results hide; the element itself stays visible with both
                    // parts hidden.
                    if (stage.Timer.TimeSince(showTime) > 4000)
                    {
                        waveResults.Visible = false;
                        Visible = true;
                    }
                }
            }

            // Runs on every frame whether or not the element is shown, after the phase check has
            // changed any visibility.
            base.DoUpdate();
        }
    }
}
