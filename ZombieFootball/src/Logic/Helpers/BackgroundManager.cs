using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Textures;

namespace ZombieFootball.Logic.Helpers
{
    /// <summary>
    /// The arena backdrop: a textured quad the size of the arena, lying on the ground plane.
    /// </summary>
    static class BackgroundManager
    {
        /// <summary>
        /// Texture names under "Backgrounds/" (placeholders: there is no art).
        /// </summary>
        private static readonly string[] backgrounds = { "Field", "Stadium", "Parking" };

        /// <summary>
        /// One of the backgrounds, picked at random on each read.
        /// </summary>
        public static string RandomBG
        {
            get { return backgrounds[GameMath.Random.Next(backgrounds.Length)]; }
        }

        public static Element LoadBackground(string bg)
        {
            var ground = new Sized2DRectangleMesh(GameGlobals.ArenaSize, TextureManager.Textures["Backgrounds/" + bg]);
            ground.Shader = ShaderManager.Shaders["Simple"];

            var item = new RenderItem(ground);
            // The quad is in the X/Y plane; turned about X it lies on the ground, where the stage's
            // (x, y) is the world's (x, 0, -y).
            item.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitX, -MathHelper.PiOver2);
            return item;
        }
    }
}
