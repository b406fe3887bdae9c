using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Meshes.Text;

namespace ZombieFootball.Items.Game.HUD
{
    /// <summary>
    /// A HUD banner: a textured quad with centred text. It stays hidden until DoSplat; it shows
    /// after the given delay with a short "splat" (scale 1.5 down to 1 over 125 ms) and hides
    /// again once Duration ms have passed since it showed. Time comes from Timer.DefaultTimer, so
    /// it also runs while the stage timer is stopped. The banner's own Visible is left to the
    /// owner; only the inner quad and text are switched.
    /// </summary>
    class SplatItem : Element
    {
        private const long SplatTime = 125;

        private RenderItem item;
        private TextMesh text;

        private bool splatted;
        private long splatRequestTime;
        private long delay;
        private int duration = 2000;

        public SplatItem(Vector2 size, Font font, Texture2D background)
        {
            item = new RenderItem();
            item.addMesh(new Sized2DRectangleMesh(size, background));

            text = new TextMesh(font, new TextDrawProperties(1f, Vector2.Zero, HorizontalAlignment.Center), 40);
            item.addMesh(text);

            item.Visible = false;
            addChild(item);
        }

        public string Text
        {
            get { return text.Text; }
            set { text.Text = value; }
        }

        /// <summary>
        /// How long the banner stays up once shown, in ms (2000 unless set).
        /// </summary>
        public int Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        public void DoSplat()
        {
            DoSplat(0);
        }

        /// <summary>
        /// Shows the banner after delayMs milliseconds.
        /// </summary>
        public void DoSplat(int delayMs)
        {
            splatted = true;
            splatRequestTime = Timer.DefaultTimer.TotalTime;
            delay = delayMs;
            UpdateSplat();
        }

        protected override void DoUpdate()
        {
            UpdateSplat();
            base.DoUpdate();
        }

        private void UpdateSplat()
        {
            long shownFor = Timer.DefaultTimer.TotalTime - splatRequestTime - delay;
            item.Visible = splatted && shownFor >= 0 && shownFor < duration;

            if (item.Visible)
            {
                float t = shownFor >= SplatTime ? 1f : shownFor / (float)SplatTime;
                item.Transform.Scale = new Vector3(GameMath.Interpolate(1.5f, 1f, t));
            }
        }
    }
}
