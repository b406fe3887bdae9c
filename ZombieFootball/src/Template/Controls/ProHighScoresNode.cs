/*
 * Draws a high score table and fills it from a ProHighscores selector. The constructor builds
 * every mesh once: background rectangles, fifteen rows of rank, name and score text, optional
 * filter and period lines depending on platform and score manager support, instruction lines and
 * column headers. All of these go into one child item that is scaled to the pseudo back buffer
 * height. Each update then copies the selector's current rows into the row texts.
 */
using System.Collections.Generic;
using Quasar;
using ZombieFootball.Scores;
using Microsoft.Xna.Framework;
using Quasar.Elements.Cameras;
using Quasar.Meshes.Text;
using Quasar.GameUtils.Meshes;
using Quasar.Input;
using Quasar.Language;
using Quasar.GameUtils.Template.Controls;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Game;

namespace ZombieFootball.Template.Controls
{
    /// <summary>
    /// This node renders the highscore list for a given scoremanager
    /// using the given Scoreselector.
    /// </summary>
    class ProHighScoresNode : RenderItem
    {
        /// <summary>
        /// Source of the rows; set at the end of the constructor and read on every update.
        /// </summary>
        private ProHighscores<GameHighscore> selector;
        /// <summary>
        /// The fifteen row slots built in the constructor, top to bottom; slot i shows the
        /// selector's row i.
        /// </summary>
        private List<ProHighScoreEntry> entries = new List<ProHighScoreEntry>();

        /// <summary>
        /// filterText is created only when the platform supports friends, and periodText only when
        /// the score manager supports periods; otherwise each stays null.
        /// </summary>
        private TextMesh filterText;
        private TextMesh periodText;

        /// <summary>
        /// Construct a new ProHighScoresNode that renders highscores using the specified selector.
        /// </summary>
        /// <param name="selector">The scoreselector to use for rendering.</param>
        public ProHighScoresNode(ProHighscores<GameHighscore> selector)
            : base()
        {
            Element content = new Element();
            content.Transform.Translation = new Vector3(0.0f, -235.0f, 0.0f);
            addChild(content);

            // The pseudo back buffer height to keep the title and scores within reasonable ranges.
            float extraScale = (Camera2D.PseudoBackBufferHeight - 480.0f - 240.0f) * 0.5f / 490.0f + 1.0f;

            RenderItem scoreList = new RenderItem();

            HUDRectangle background = new HUDRectangle(new Vector2(700.0f, 490.0f));
            HUDDetailRectangle scoreBackground = new HUDDetailRectangle(new Vector2(660.0f, 400.0f));
            scoreBackground.Offset = new Vector2(0.0f, 25.0f);
            HUDDetailRectangle titleBackground = new HUDDetailRectangle(new Vector2(660.0f, 58.0f));
            titleBackground.Offset = new Vector2(0.0f, -201.0f);

            scoreList.addMesh(background);
            scoreList.addMesh(scoreBackground);
            scoreList.addMesh(titleBackground);

            // Rows are 24 units apart starting at y 185, so row 0 sits at 185 and row 14 at 185 -
            // 14 * 24 = -151. Rank is left-aligned at x -315, name left-aligned at x -250, and
            // score right-aligned at x 245.
            for (int j = 0; j < 15; j++)
            {
                ProHighScoreEntry entry = new ProHighScoreEntry();
                entry.pos = new TextMesh(GameTemplate.StandardFont,
                    new TextDrawProperties(1.0f, new Vector2(-315.0f, 185.0f - j * 24.0f), HorizontalAlignment.Left), 8, true);
                entry.score = new TextMesh(GameTemplate.StandardFont,
                    new TextDrawProperties(1.0f, new Vector2(245.0f, 185.0f - j * 24.0f), HorizontalAlignment.Right), 40, true);
                entry.gamertag = new TextMesh(GameTemplate.StandardFont,
                    new TextDrawProperties(1.0f, new Vector2(-250.0f, 185.0f - j * 24.0f), HorizontalAlignment.Left), 40, false);

                entry.pos.Scale = entry.score.Scale = entry.gamertag.Scale = 0.7f;
                
                // Matches the SCORE header, which is also given an x offset of 315 at its own row
                // height.
                entry.score.Offset = new Vector2(315.0f, 185.0f - j * 24.0f);

                this.entries.Add(entry);

                scoreList.addMesh(entry.pos);
                scoreList.addMesh(entry.score);
                scoreList.addMesh(entry.gamertag);
            }

            // The filter line shares y -180 with the first instruction line, and the period line
            // shares y -212 with the challenge line. Each optional line therefore pairs with an
            // instruction to its right at x -75.
            if (PlatformInterface.Instance.SupportsFriends)
            {
                // Render our filter (friends/local)
                filterText = new TextMesh(GameTemplate.StandardFont,
                    new TextDrawProperties(0.75f, new Vector2(-325.0f, -180.0f), HorizontalAlignment.Left), 20, true);

                scoreList.addMesh(filterText);
            }

            if (selector.ScoreManager.SupportsPeriods)
            {
                // Render the period thingie (daily, weekly, all time)
                periodText = new TextMesh(GameTemplate.StandardFont,
                    new TextDrawProperties(0.75f, new Vector2(-325.0f, -212.0f), HorizontalAlignment.Left), 20, true);

                scoreList.addMesh(periodText);
            }

            // Instructions + Title
            TextMesh instructionText = new TextMesh(GameTemplate.StandardFont,
                new TextDrawProperties(0.75f, new Vector2(-75.0f, -180.0f), HorizontalAlignment.Left), 20, false);

            // The glyph for the Up menu input goes before the translated text, so the line shows
            // the button followed by its label.
            instructionText.Text = string.Format("{0}{1}", InputManager.GetInputGlyph(InputManager.MenuInputCodes.Up), "MY_BEST_SCORE".Translate());
            scoreList.addMesh(instructionText);

            if (PlatformInterface.Instance.HasMessaging)
            {
                // We can challenge people to beat our score!
                instructionText = new TextMesh(GameTemplate.StandardFont,
                    new TextDrawProperties(0.75f, new Vector2(-75.0f, -212.0f), HorizontalAlignment.Left), 20, false);

                instructionText.Text = string.Format("{0}{1}", InputManager.GetInputGlyph(InputManager.MenuInputCodes.Custom), "CHALLENGE".Translate());
                scoreList.addMesh(instructionText);
            }

            // Right-aligned at x 325 and placed at y -196, halfway between the -180 and -212
            // lines.
            instructionText = new TextMesh(GameTemplate.StandardFont,
                new TextDrawProperties(0.75f, new Vector2(325.0f, -196.0f), HorizontalAlignment.Right), 40, false);

            instructionText.Text = "HIGH_SCORES_INSTRUCTIONS".Translate();
            scoreList.addMesh(instructionText);

            TextMesh headerText = new TextMesh(GameTemplate.StandardFont,
                new TextDrawProperties(1.0f, new Vector2(230.0f, 215.0f), HorizontalAlignment.Right), 40, false);

            headerText.Diffuse = GameTemplate.DialogTitleColor;
            headerText.Text = LanguageManager.Texts["SCORE"];
            scoreList.addMesh(headerText);

            // The offset is set after the mesh is added, but on the same object, so it still
            // applies. The variable is then reused for the "#" and NAME headers, which line up
            // with the rank and name columns at x -315 and -250.
            headerText.Offset = new Vector2(315.0f, 215.0f);
            headerText = new TextMesh(GameTemplate.StandardFont,
                new TextDrawProperties(1.0f, new Vector2(-315.0f, 215.0f), HorizontalAlignment.Left), 40, false);

            headerText.Diffuse = GameTemplate.DialogTitleColor;
            headerText.Text = "#";
            scoreList.addMesh(headerText);

            headerText = new TextMesh(GameTemplate.StandardFont,
                new TextDrawProperties(1.0f, new Vector2(-250.0f, 215.0f), HorizontalAlignment.Left), 40, false);

            headerText.Diffuse = GameTemplate.DialogTitleColor;
            headerText.Text = LanguageManager.Texts["NAME"];
            scoreList.addMesh(headerText);

            scoreList.Transform.Translation = new Vector3(0.0f, -30.0f, 0.0f);
            // extraScale is 1 at a pseudo back buffer height of 720, since (720 - 480 - 240) * 0.5
            // / 490 + 1 = 1. At 1210 it is 490 * 0.5 / 490 + 1 = 1.5, so the whole list grows on
            // taller buffers.
            scoreList.Transform.Scale = new Vector3(extraScale);
            addChild(scoreList);

            // The constructor reads ScoreManager from the selector parameter, so the field is only
            // needed from DoUpdate on.
            this.selector = selector;
        }

        /// <summary>
        /// Fills the rows (place, name, score) with the selector's entries, best first.
        /// </summary>
        protected override void DoUpdate()
        {
            IList<GameHighscore> rows = selector.Rows;
            // Stops at the smaller of the fifteen slots and the selector's row count. Rows beyond
            // fifteen are not shown, and this loop leaves any slot past rows.Count as it was.
            for (int i = 0; i < entries.Count && i < rows.Count; i++)
            {
                entries[i].pos.Text = (i + 1).ToString();
                entries[i].gamertag.Text = rows[i].Gamertag;
                // The score text goes through GameMath.LongToString with the "#,0" group pattern.
                entries[i].score.Text = Quasar.Global.GameMath.LongToString(rows[i].Score, "#,0");
            }
            base.DoUpdate();
        }

        /// <summary>
        /// Release all resources obtained by this object.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
