/*
 * Runs a full-screen post-process pass with the "ANFinal" shader, feeding it two floats each
 * update. Slot 0 eases toward the player's health ratio. Slot 1 is a damage flash: it jumps to 1
 * on each hit and then decays toward 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Audios;
using Quasar.Behaviors;
using Quasar.Scenes;
using ZombieFootball.Items.Game;
using ZombieFootball.Logic;

namespace ZombieFootball.Scenes
{
    using Quasar.Elements;
    using Quasar.Global;
    using Quasar.Shaders;

    class ANFinalScene : PostprocessScene
    {
        private Stage stage;

        public ANFinalScene(Texture2D texture)
            : this(texture, null)
        {
        }

        /// <summary>
        /// stage may be null (the one-argument overload): then the health ratio stays at full and
        /// there is no damage flash.
        /// </summary>
        public ANFinalScene(Texture2D texture, Stage stage)
            : base(texture, ShaderManager.Shaders["ANFinal"])
        {
            this.stage = stage;

            if (this.stage != null)
                this.stage.Player.OnDamaged += OnDamaged;

            // The order matters: index 0 starts at full health (1) and index 1 starts with no
            // flash (0), and Update and OnDamaged address them by these indices.
            this.PostProcess.Material.FloatParameters.Add(1);
            this.PostProcess.Material.FloatParameters.Add(0);
        }

        private void OnDamaged(Player player, int damage)
        {
            PostProcess.Material.FloatParameters[1] = 1;
        }

        public Vector3 Color
        {
            set { this.PostProcess.Diffuse = value; }
        }

        public override void Update()
        {
            // Health is cast to float so the ratio is fractional; for example 30 / 120 gives 0.25,
            // and the slot moves toward that at factor 0.94 per update.
            if (stage != null)
                this.PostProcess.Material.FloatParameters[0] =
                    GameMath.Damping(this.PostProcess.Material.FloatParameters[0], stage.Player.Attributes.Health / (float)stage.Player.Attributes.MaxHealth, 0.94f);

            this.PostProcess.Material.FloatParameters[1] = GameMath.Damping(PostProcess.Material.FloatParameters[1], 0, 0.94f);

            base.Update();
        }
    }
}
