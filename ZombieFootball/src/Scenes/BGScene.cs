/*
 * Assembles a decorative backdrop scene, reached through one lazily created shared instance. The
 * constructor adds a shader-driven pattern filling the pseudo back buffer, a large rotated star
 * rectangle, a player picture and a star particle system. Each update then moves the player
 * picture along a slow drifting path before the base scene updates.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Items._2D;
using Quasar.Global;
using Quasar.Elements.Cameras;
using Quasar.Scenes;
using Quasar.GUI;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Animation;
using FarseerPhysics.Factories;
using Quasar.Particles;
using Quasar.Textures;
using Quasar.Shaders;
using Rectangle = Quasar.Items._2D.Rectangle;

namespace ZombieFootball.Scenes {
    class BGScene : Scene2D {
        static BGScene instance;
        Rectangle playerRectangle;

        public static BGScene Instance {
            get {
                // The scene is built on the first read of Instance and reused afterwards.
                if (instance == null) {
                    instance = new BGScene();
                }
                return instance;
            }
        }

        protected BGScene()
            : base() {
            // Anchor for the star rectangle at 60% of the width and 47.5% of the height, so a 1280
            // by 720 buffer gives (768, 342).
            Vector2 position = new Vector2(Camera2D.PseudoBackBufferWidth * 0.6f, Camera2D.PseudoBackBufferHeight * 0.475f);

            Rectangle background = new Rectangle(TextureManager.Textures["GUI/BGPattern"], Camera2D.PseudoBackBufferSize);
            background.RectangleMesh.Shader = ShaderManager.Shaders["BGPattern"];
            this.Add(background);

            Rectangle stars = new Rectangle(new Vector2(1024.0f * 4.0f, 1024.0f * 4.0f), new Vector3(0.0f, 0.0f, 0.8f));
            stars.Mesh.FirstMaterial.Specular = new Vector3(0.1f);
            stars.Mesh.FirstMaterial.Texture = TextureManager.Textures["GUI/BGGradient"];
            stars.RectangleMesh.Shader = ShaderManager.Shaders["BGStars"];
            stars.Transform.Translation = new Vector3(position, 0.0f);
            stars.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, 1.1f);

            this.Add(stars);

            // A square as tall as the buffer, shifted left by a fifth of the width.
            this.playerRectangle = new Rectangle(TextureManager.Textures["GUI/BGPlayer"], new Vector2(Camera2D.PseudoBackBufferHeight));
            this.playerRectangle.Transform.Translation = new Vector3(-Camera2D.PseudoBackBufferWidth * 0.2f, 0.0f, 0.0f);
            this.Add(this.playerRectangle);

            this.Add(ParticleSystem.Load("Star"));
        }

        public override void Update() {
            // The two sines have different rates, about 18 s and 31 s per cycle, so the picture
            // wanders within ±50 horizontally and ±40 vertically.
            this.playerRectangle.RectangleMesh.Offset = new Vector2(50.0f * (float)Math.Sin(0.35f * Timer.DefaultTimer.TotalTimeSeconds),
                40.0f * (float)Math.Sin(0.2f * Timer.DefaultTimer.TotalTimeSeconds));
            base.Update();
        }
    }
}
