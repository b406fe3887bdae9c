/*
 * Builds the visuals and sound for one powerup entity, choosing a sprite, particles and audio in
 * the constructor by the entity's type. Each update moves the item to the entity's position. The
 * audio is started once at construction and stopped when the stage finishes or the item is
 * disposed, which matters for the looping ones: tesla turret, ice shield and time bomb. A type
 * with no case in the switch gets no visuals and no audio, and every audio use checks for null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Animation;
using Quasar.Audios;
using Quasar.Behaviors;
using Quasar.Elements;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Particles;
using Quasar.Shaders;
using Quasar.Textures;
using ZombieFootball.Logic;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace ZombieFootball.Items.Game
{
    class PowerUpItem : RenderItem
    {
        Audio powerupAudio;

        PowerUpEntity entity;

        public PowerUpItem( Stage stage, PowerUpEntity entity)
        {
            this.entity = entity;

            switch (entity.PowerUpType)
            {
                case PowerUpEntity.EntityType.TurretShot:
                    // Projectile powerups
                    powerupAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Player/throw1"]);
                    // Falls through to the missile case, so a turret shot gets the throw sound
                    // plus the saw-bullet sprite, while a missile gets the sprite but no sound.
                    goto case PowerUpEntity.EntityType.Missile;

                case PowerUpEntity.EntityType.Missile:
                    var bulletMesh = new Sized2DRectangleMesh(new Vector2(1.0f, 1.0f), TextureManager.Textures["Attacks/SawBullet"]);
                    bulletMesh.Offset = new Vector2(0, 0.5f);
                    bulletMesh.Shader = ShaderManager.Shaders["Simple"];
                    bulletMesh.FirstMaterial.SetForcedAlpha( true);
                    bulletMesh.FirstMaterial.AlphaTest = 0.2f;
                    addMesh(bulletMesh);
                    addBehavior(new SphericalBillboardBehavior());
                    break;
                // A molotov gets only audio here and no mesh or particles.
                case PowerUpEntity.EntityType.Molotov:
                    // Projectile powerups
                    powerupAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Powerups/Molotov"]);
                    break;

                case PowerUpEntity.EntityType.ProximityMine:
                    {
                        // The sprite lives on a child element carrying the billboard. The siren
                        // particles are also children of this item, so their offset is in this
                        // item's space and not turned by the billboard.
                        var mine = new Sized2DRectangleMesh(new Vector2( 1,1), TextureManager.Textures[ "Powerups/ProximityMine"]);
                        var element = new RenderItem( mine);
                        mine.Offset = new Vector2(0, 0.5f);
                        mine.FirstMaterial.AlphaTest = 0.2f;
                        mine.Shader = ShaderManager.Shaders[ "Simple"];
                        mine.FirstMaterial.SetForcedAlpha(true);
                        addChild( element);
                        element.addBehavior(new SphericalBillboardBehavior());

                        var sirenParticles = ParticleSystem.Load("RedAlarm");
                        sirenParticles.Transform.Translation = new Vector3(0.0f, 0.2f, 0.01f);
                        addChild(sirenParticles);
                        powerupAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Powerups/Deploy"]);
                    }
                    break;

                // Turret, tesla turret and fake bomb attach the mesh and billboard to this item
                // itself, since they have no extra children.
                case PowerUpEntity.EntityType.Turret:
                    var turretMesh = new Sized2DRectangleMesh(new Vector2(1, 1), TextureManager.Textures["Powerups/Turret"]);
                    turretMesh.Offset = new Vector2(0, 0.5f);
                    turretMesh.Shader = ShaderManager.Shaders["Simple"];
                    turretMesh.FirstMaterial.AlphaTest = 0.2f;
                    turretMesh.FirstMaterial.SetForcedAlpha(true);
                    addMesh(turretMesh);
                    addBehavior(new SphericalBillboardBehavior());
                    powerupAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Powerups/Deploy"]);
                    break;

                case PowerUpEntity.EntityType.TeslaTurret:
                    var teslaTurretMesh = new Sized2DRectangleMesh(new Vector2(1, 1), TextureManager.Textures["Powerups/TeslaTurret"]);
                    teslaTurretMesh.Offset = new Vector2(0, 0.5f);
                    teslaTurretMesh.Shader = ShaderManager.Shaders["Simple"];
                    teslaTurretMesh.FirstMaterial.AlphaTest = 0.2f;
                    teslaTurretMesh.FirstMaterial.SetForcedAlpha(true);
                    addMesh(teslaTurretMesh);
                    addBehavior(new SphericalBillboardBehavior());
                    powerupAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Powerups/TeslaTurret"]);
                    // Loops until Dispose or the stage finishing stops it.
                    powerupAudio.Loop = true;
                    break;

                case PowerUpEntity.EntityType.FakeBomb:
                    var fakeBombMesh = new Sized2DRectangleMesh(new Vector2(1, 1), TextureManager.Textures["Powerups/FakeBomb"]);
                    fakeBombMesh.Offset = new Vector2(0, 0.5f);
                    fakeBombMesh.Shader = ShaderManager.Shaders["Simple"];
                    fakeBombMesh.FirstMaterial.AlphaTest = 0.2f;
                    fakeBombMesh.FirstMaterial.SetForcedAlpha(true);
                    addMesh(fakeBombMesh);
                    addBehavior(new SphericalBillboardBehavior());
                    powerupAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Splat/splat4"]);
                    break;

                case PowerUpEntity.EntityType.FakePlayer:
                    {
                        var fakePlayerMesh = new Sized2DRectangleMesh(new Vector2(1, 1), TextureManager.Textures["Powerups/FakePlayer"]);
                        var element = new RenderItem(fakePlayerMesh);
                        fakePlayerMesh.Offset = new Vector2(0, 0.5f);
                        fakePlayerMesh.Shader = ShaderManager.Shaders["Simple"];
                        fakePlayerMesh.FirstMaterial.AlphaTest = 0.2f;
                        fakePlayerMesh.FirstMaterial.SetForcedAlpha(true);
                        addChild(element);
                        element.addBehavior(new SphericalBillboardBehavior());
                        var hearts = ParticleSystem.Load("Hearts");
                        addChild(hearts);
                        powerupAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Powerups/FakePlayer"]);
                    }
                    break;

                case PowerUpEntity.EntityType.HealthRegen:
                    {
                        var healthParticles = ParticleSystem.Load("Health");
                        addChild(healthParticles);
                        powerupAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Powerups/HealthRegen"]);
                    }
                    break;

                case PowerUpEntity.EntityType.IceShield:
                    powerupAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Powerups/Shield"]);
                    powerupAudio.Loop = true;
                    var iceShieldParticles = ParticleSystem.Load("ShieldIce");
                    addChild(iceShieldParticles);
                    break;

                case PowerUpEntity.EntityType.TimeBomb:
                    {
                        var bomb = new Sized2DRectangleMesh(new Vector2(1, 1), TextureManager.Textures["Powerups/TimeBomb"]);
                        var element = new RenderItem(bomb);
                        bomb.Offset = new Vector2(0, 0.5f);
                        bomb.FirstMaterial.AlphaTest = 0.2f;
                        bomb.Shader = ShaderManager.Shaders["Simple"];
                        bomb.FirstMaterial.SetForcedAlpha(true);
                        addChild(element);
                        element.addBehavior(new SphericalBillboardBehavior());

                        var sirenParticles = ParticleSystem.Load("RedAlarm");
                        // The siren offset differs slightly from the proximity mine's (0.0, 0.2,
                        // 0.01).
                        sirenParticles.Transform.Translation = new Vector3(0.04f, 0.18f, 0.01f);
                        addChild(sirenParticles);

                        powerupAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Powerups/TimeBomb"]);
                        powerupAudio.Loop = true;
                    }
                    break;
            }

            // Null for missiles and for any type without a case.
            if (powerupAudio != null)
            {
                powerupAudio.Start();
            }
        }

        public override void Dispose()
        {
            // Stops the sound before disposal so a looping sound does not keep playing after the
            // item is gone.
            if (powerupAudio != null)
            {
                powerupAudio.Stop();
            }
            
            base.Dispose();
        }

        protected override void DoUpdate()
        {
            Transform.Translation = entity.WorldPosition;
            // Checking Playing means Stop is called only while the sound is actually running, not
            // every frame after the stage ends.
            if (entity.Stage.StageState == StageState.Finished && powerupAudio != null && powerupAudio.Playing)
            {
                powerupAudio.Stop();
            }
            base.DoUpdate();
        }

        protected override void DoRender()
        {
            base.DoRender();
        }
    }
}
