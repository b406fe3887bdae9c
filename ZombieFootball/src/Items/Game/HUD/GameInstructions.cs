/*
 * Shows a left-aligned block of localized start-of-game instructions on the HUD, built once in the
 * constructor and registered as this item's mesh. Each update recomputes visibility from the
 * stage. The text appears only while the stage is playable, on wave 0, and less than 20000
 * stage-timer units after that wave started.
 */
using Quasar.Meshes.Text;
using ZombieFootball.Logic;
using Microsoft.Xna.Framework;
using Quasar.Elements.Cameras;
using ZombieFootball.Template;
using Quasar.Language;

namespace ZombieFootball.Items.Game.HUD
{
    class GameInstructions : Quasar.RenderItem
    {
        private Stage stage;

        private TextBoxMesh text;
        private string[] strings;

        public GameInstructions(Stage stage)
        {
            this.stage = stage;

            // The box is 77.5% of the pseudo back buffer size, and it is offset vertically by -0.3
            // of that buffer's height.
            this.text = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, Camera2D.PseudoBackBufferSize * 0.775f, 1f, VerticalAlignment.Top, new Vector2(0f, -0.3f * Camera2D.PseudoBackBufferHeight)));
            this.text.LineSpacing = 1.25f;
            this.text.Text = LanguageManager.Texts["GAME_START_INSTRUCTIONS"];
            this.strings = new string[4];
            for (int c = 0; c < 4; c++)
            {
                this.strings[c] = "GAME_START_INSTRUCTIONS_" + c;
            }

            this.addMesh(this.text);

            // Starts hidden so nothing shows before the first update applies the stage conditions.
            this.Visible = false;
        }

        protected override void DoUpdate()
        {
            this.Visible = this.stage.IsInPlayableState && this.stage.WaveManager.CurrentWave == 0 && this.stage.Timer.TimeSince(this.stage.WaveInstance.WaveStartTime) < 20000;

            base.DoUpdate();
        }
    }
}
