using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Behaviors;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Textures;
using ZombieFootball.Logic;

namespace ZombieFootball.Items.Game
{
    /// <summary>
    /// Shows an enemy bullet: a camera-facing quad with the attack's projectile texture that
    /// follows the bullet.
    /// </summary>
    class EnemyBulletItem : RenderItem
    {
        private EnemyBullet bullet;

        public EnemyBulletItem(Stage stage, EnemyBullet bullet)
            : base()
        {
            this.bullet = bullet;

            var bulletMesh = new Sized2DRectangleMesh(new Vector2(2 * GameGlobals.EnemyBulletRadius), TextureManager.Textures[bullet.Attack.ProjectileTexture]);
            // Lifted by half its height, like the other billboards, so it stands on its position.
            bulletMesh.Offset = new Vector2(0, GameGlobals.EnemyBulletRadius);
            bulletMesh.Shader = ShaderManager.Shaders["Simple"];
            bulletMesh.FirstMaterial.AlphaTest = 0.2f;
            bulletMesh.FirstMaterial.SetForcedAlpha(true);
            addMesh(bulletMesh);
            addBehavior(new SphericalBillboardBehavior());

            Transform.Translation = bullet.WorldPosition;
        }

        protected override void DoUpdate()
        {
            // A released bullet (Attack null) no longer moves; the scene removes this item in the
            // same event, so it keeps its last position until then.
            if (bullet.Attack != null)
            {
                Transform.Translation = bullet.WorldPosition;
            }

            base.DoUpdate();
        }
    }
}
