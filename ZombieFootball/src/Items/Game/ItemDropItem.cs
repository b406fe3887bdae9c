/*
 * Shows one ItemDrop in the game world as a textured, billboarded quad. The constructor picks a
 * texture from the drop's type, and for skill drops from its skill type. It then builds a
 * unit-sized rectangle mesh with a fixed offset, alpha test, shader and forced alpha, and attaches
 * a billboard behavior. The drop itself is kept, and every update copies its world position into
 * the transform, so the quad follows the drop while it moves.
 */
using ZombieFootball.Logic;
using Quasar;
using Quasar.Meshes;
using Quasar.Global;
using Quasar.Textures;
using Quasar.Shaders;
using Quasar.Behaviors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZombieFootball.Items.Game
{
    /// <summary>
    /// The Item that shows item drops ingame.
    /// </summary>
    class ItemDropItem : RenderItem
    {
        /// <summary>
        /// The drop being shown; it is read on every update for its current world position and is
        /// never replaced after construction.
        /// </summary>
        ItemDrop item;

        /// <summary>
        /// Construct a new ItemDropItem that shows the specified dop.
        /// </summary>
        /// <param name="stage">The stage the drop is created in.</param>
        /// <param name="item">The actual drop to represent.</param>
        public ItemDropItem(Stage stage, ItemDrop item) :
            base()
        {
            // Kept for DoUpdate, which reads the drop's world position each frame.
            this.item = item;
            
            Sized2DRectangleMesh m = null;

            // The outer switch chooses by drop type. Health, Money and Score map straight to a
            // texture, while PrimarySkill and SecondarySkill switch again on the drop's matching
            // skill type and use that skill's Powerups pickup texture. Every branch builds the
            // same Vector2.One sized mesh, so only the texture differs between drops.
            switch (item.ItemType)
            {
                case ItemDrop.DropType.Health:
                    m = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Health"]);
                    break;
                case ItemDrop.DropType.Money:
                    m = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Coins"]);
                    break;
                case ItemDrop.DropType.Score:
                    m = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Score"]);
                    break;
                case ItemDrop.DropType.PrimarySkill:
                    // Only PrimarySkillType is read for this drop type; SecondarySkillType plays
                    // no part here.
                    switch (item.PrimarySkillType)
                    {
                        case PrimaryPowerUpType.Bomb:
                            m = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Powerups/PickupBomb"]);
                            break;
                        case PrimaryPowerUpType.Missiles:
                            m = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Powerups/PickupMissiles"]);
                            break;
                        case PrimaryPowerUpType.Molotov:
                            m = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Powerups/PickupMolotov"]);
                            break;
                        case PrimaryPowerUpType.ProximityMine:
                            m = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Powerups/PickupProximityMine"]);
                            break;
                        case PrimaryPowerUpType.TeslaTurret:
                            m = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Powerups/PickupTeslaTurret"]);
                            break;
                        case PrimaryPowerUpType.TimeBomb:
                            m = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Powerups/PickupTimeBomb"]);
                            break;
                        case PrimaryPowerUpType.Turret:
                            m = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Powerups/PickupTurret"]);
                            break;
                    }
                    break;
                case ItemDrop.DropType.SecondarySkill:
                    // Likewise, only SecondarySkillType decides the texture for secondary skill
                    // drops.
                    switch (item.SecondarySkillType)
                    {
                        case SecondaryPowerUpType.Earthquake:
                            m = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Powerups/PickupEarthquake"]);
                            break;
                        case SecondaryPowerUpType.FakeBomb:
                            m = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Powerups/PickupFakeBomb"]);
                            break;
                        case SecondaryPowerUpType.FakePlayer:
                            m = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Powerups/PickupFakePlayer"]);
                            break;
                        case SecondaryPowerUpType.HealthRegen:
                            m = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Powerups/PickupHealthRegen"]);
                            break;
                        case SecondaryPowerUpType.IceShield:
                            m = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Powerups/PickupIceShield"]);
                            break;
                        case SecondaryPowerUpType.Shield:
                            m = new Sized2DRectangleMesh(Vector2.One, TextureManager.Textures["Powerups/PickupShield"]);
                            break;
                    }
                    break;
            }

            // The shared setup below runs after the switch, so every texture choice gets the same
            // offset of half the quad's unit height on Y and the same alpha test threshold of 0.2.
            m.Offset = new Vector2(0.0f, 0.5f);
            m.FirstMaterial.AlphaTest = 0.2f;
            m.Shader = ShaderManager.Shaders["Simple"];
            m.FirstMaterial.SetForcedAlpha(true);
            // The mesh is added before the billboard behavior, so the item already has its quad
            // when the behavior is attached.
            addMesh(m);
            addBehavior(new SphericalBillboardBehavior());
        }

        /// <summary>
        /// Update the item.
        /// </summary>
        protected override void DoUpdate()
        {
            // Set before base.DoUpdate, so the base update works with this frame's drop position
            // rather than last frame's.
            Transform.Translation = item.WorldPosition;

            base.DoUpdate();
        }

        /// <summary>
        /// Render the ItemDropItem.
        /// </summary>
        protected override void DoRender()
        {
            // Adds nothing beyond the base rendering.
            base.DoRender();
        }
    }
}
