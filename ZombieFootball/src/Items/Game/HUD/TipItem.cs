using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Template;
using Quasar.Language;
using Quasar.Meshes.Text;

namespace ZombieFootball.Items.Game.HUD
{
    /// <summary>
    /// One gameplay tip (text keys TIP_0 .. TIP_n) on the game-over screen. Each new item shows the
    /// tip NextTip points at and moves NextTip on to the following one, wrapping round; NextTip is
    /// kept in the config file, so the tips go on from one game to the next.
    /// </summary>
    class TipItem : RenderItem
    {
        /// <summary>
        /// The number of TIP_ keys in the texts.
        /// </summary>
        private const int TipCount = 8;

        private static int nextTip;

        public static int NextTip
        {
            get { return nextTip; }
            set { nextTip = value; }
        }

        public TipItem()
        {
            int tip = ((nextTip % TipCount) + TipCount) % TipCount;
            nextTip = (tip + 1) % TipCount;

            TextMesh text = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1f, Vector2.Zero, HorizontalAlignment.Center), 120);
            text.Text = LanguageManager.Texts["TIP_" + tip];
            addMesh(text);
        }
    }
}
