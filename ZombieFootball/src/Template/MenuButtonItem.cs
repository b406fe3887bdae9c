/*
 * Draws one menu button: a background and a label on a child item that tilts around the Y axis,
 * animated every update from the button's focus state. A focused button pulses its colour and
 * scale and swings its tilt toward 0 degrees. An unfocused one eases toward red, normal scale and
 * a -20 degree tilt. It plays the interaction sound when the button is used and removes itself
 * from its parent when the button is removed.
 */
using System;
using Quasar;
using Quasar.GUI;
using Quasar.Global;
using Quasar.GUI.Controls;
using Quasar.GUI.Elements;
using Quasar.Meshes.Text;
using Quasar.Textures;
using Quasar.GUI.Controls.GroupControls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Meshes;
using Quasar.GameUtils.Template;

namespace ZombieFootball.Template
{
    public class MenuButtonItem : GroupControlElement
    {
        protected TextMesh text;
        protected Sized2DRectangleMesh backgroundRectangle;
        private RenderItem textItem;
        private Button button;
        /// <summary>
        /// Tilt in degrees. Starting at -35 makes the first updates swing the item toward its
        /// target angle.
        /// </summary>
        private float rotation = -35;
        
        public MenuButtonItem(Button button)
            : base(button)
        {
            text = new TextMesh(ExtendedGameTemplate.MenuFont, new TextDrawProperties(1, new Vector2(0, 0),
                HorizontalAlignment.Left), 30, false);
            text.Offset = new Vector2(0, 5);
            text.Text = button.Text;
            text.Scale = 1;

            // A separate child, so the tilt rotates only the background and text, while
            // Transform.Scale applies to this whole element.
            textItem = new RenderItem();
            this.addChild(textItem);

            backgroundRectangle = new Sized2DRectangleMesh(new Vector2(340, 85), TextureManager.Textures["GUI/ButtonBG"]);
            backgroundRectangle.Offset = new Vector2(-150, 0);
            textItem.addMesh(backgroundRectangle);
            textItem.addMesh(text);

            this.button = button;
            button.OnInteraction += OnInteraction;
            button.OnRemoved += OnRemoved;
        }

        private void OnRemoved(Control c)
        {
            if(this.Parent != null)
                this.Parent.removeChild(this);
        }

        protected virtual void OnInteraction(Button buttonPressed, Microsoft.Xna.Framework.PlayerIndex whoPressed)
        {
            GameTemplate.InteractionAudio.Start();
        }

        protected override void DoUpdate()
        {
            if (button.Focused)
            {
                // The amount swings between 0.5 and 1.5. Vector3.Lerp does not clamp, so the
                // colour runs from halfway between yellow and white to beyond white.
                text.FirstMaterial.Diffuse = Vector3.Lerp(GameMath.RGBToVector(255, 255, 100), Vector3.One,
                    (float)Math.Sin(3 * Timer.DefaultTimer.TotalTimeSeconds) * 0.5f + 1);

                // Scale oscillates between 1.175 and 1.225, in step with the colour pulse.
                Transform.Scale = new Vector3(1.2f + 0.025f * (float)Math.Sin(3 * Timer.DefaultTimer.TotalTimeSeconds));

                rotation = GameMath.Damping(rotation, 0, 0.9f);
            }
            else
            {
                // Moves 15% of the remaining distance toward red on each update, so the change
                // back spreads over several frames.
                text.FirstMaterial.Diffuse = Vector3.Lerp(text.FirstMaterial.Diffuse, GameMath.RGBToVector(255, 50, 50),
                    0.15f);

                Transform.Scale = Vector3.Lerp(Transform.Scale, Vector3.One, 0.15f);

                rotation = GameMath.Damping(rotation, -20, 0.9f);
            }

            // The stored tilt is in degrees and is converted to radians only here.
            textItem.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY,
                MathHelper.ToRadians(rotation));

            base.DoUpdate();
        }

        public Element Element { get { return this; } }

        public float Height { get { return 80; } }

        public override void Dispose()
        {
            if (button != null)
            {
                button.OnInteraction -= OnInteraction;
                button.OnRemoved -= OnRemoved;
            }
            button = null;
            base.Dispose();
        }
    }
}
