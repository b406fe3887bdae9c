/*
 * Draws a layout's title over a splat backdrop, placed at 40% of the pseudo back buffer height and
 * tilted by a random angle. The constructor records the default timer's time. Each update then
 * runs a 125-unit pop-in in which the splat scale moves from 3 to 2 and the element scale from
 * 1.25 to 1, after which both stay fixed. The title is re-read every update, so later title
 * changes show, and the splat hides while the title is empty.
 */
using System;
using Quasar;
using Quasar.Elements;
using Microsoft.Xna.Framework;
using Quasar.Items._2D;
using Rectangle = Quasar.Items._2D.Rectangle;
using Quasar.GameUtils.Template;
using Quasar.Meshes.Text;
using Quasar.GUI;
using Quasar.Textures;
using Quasar.Global;
using Quasar.Elements.Cameras;

namespace ZombieFootball.Template
{
    class ANLayoutTitle : Element
    {
        private Layout layout;

        private BasicText text;

        private Rectangle splatItem;

        private long startTime;

        public ANLayoutTitle(Layout layout)
        {
            this.splatItem = new Rectangle(TextureManager.Textures["GUI/Menu_SelectedItem"], new Vector2(275f, 64f));
            this.splatItem.RectangleMesh.Offset = new Vector2(0f, -5f);
            this.addChild(this.splatItem);
            this.text = new BasicText(GameTemplate.TitleFont, new TextDrawProperties(1f, Vector2.Zero, HorizontalAlignment.Center), 40);
            this.Transform.Translation = new Vector3(0f, Camera2D.PseudoBackBufferHeight * 0.4f, 0f);
            // The angle is drawn once per instance in radians, between -0.1 and 0.1, so each title
            // keeps its own fixed tilt.
            this.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, GameMath.Random.NextFloat(-0.1f, 0.1f));
            this.layout = layout;
            this.text.Text = layout.Title;
            this.text.Diffuse = GameTemplate.TitleColor;
            this.text.Transform.Matrix = new Matrix(1f, 0f, 0f, 0f, 0f, 1f, 0f, 0.0005f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f);
            this.addChild(this.text);
            this.startTime = Timer.DefaultTimer.TotalTime;
        }

        protected override void DoUpdate()
        {
            this.splatItem.Visible = layout.Title.Length > 0;

            // Switching to fixed scales once elapsed time passes 125 keeps the interpolation
            // fraction within 0 to 1.
            if (Timer.DefaultTimer.TotalTime - startTime > 125)
            {
                this.splatItem.Transform.Scale = new Vector3(2f);
                this.Transform.Scale = Vector3.One;
            }
            else
            {
                // At creation the fraction is 0, giving the start values of 3 and 1.25. At exactly
                // 125 elapsed, it is 1.
                this.splatItem.Transform.Scale = new Vector3(GameMath.Interpolate(3f, 2f, (Timer.DefaultTimer.TotalTime - startTime) / 125f));
                this.Transform.Scale = new Vector3(GameMath.Interpolate(1.25f, 1f, (Timer.DefaultTimer.TotalTime - startTime) / 125f));
            }

            this.text.Text = layout.Title;

            base.DoUpdate();
        }
    }
}
