/*
 * Builds the visible scene for a Logic.Stage and reacts to the stage's events. The constructor
 * subscribes to stage and player events, builds the camera, background, light and one container
 * Element per entity kind, and loads shared particle systems and sounds up front. Spawn handlers
 * create a node, attach it under its container and record it by entity Id; removal handlers look
 * it up by Id, then detach and forget it. Balls are recycled through a pool, and power-up particle
 * effects are borrowed from fixed queues. Other events only play sounds and particle bursts.
 * Update plays a growl from a random living enemy at a rate that rises with the number alive.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Animation;
using Quasar.Audios;
using Quasar.Behaviors;
using Quasar.Elements;
using Quasar.Global;
using Quasar.Particles;
using Quasar.Physics;
using Quasar.Shaders;
using Quasar.Textures;
using ZombieFootball.Items.Game;
using ZombieFootball.Logic;
using ZombieFootball.Logic.Helpers;

namespace ZombieFootball.Scenes
{
    using Quasar.GameUtils.Logic;
    using Quasar.GameUtils.Meshes;

    class StageScene : Scene, ICreator<PlayerBallItem>
    {
        private Logic.Stage stage;

        private GameCamera gameCamera;

        /// <summary>
        /// Container nodes, one per entity kind, so each kind's items are attached and removed as a
        /// group.
        /// </summary>
        private Element enemies;
        private Element bullets;
        private Element balls;
        private Element dropItems;
        private Element powerUps;
        /// <summary>
        /// Each map links a logic entity's Id to its scene node. Every removal handler depends on
        /// this lookup, and Dictionary.Add throws if an Id spawns twice without being removed in
        /// between.
        /// </summary>
        private Dictionary<int, EnemyItem> enemyNodes = new Dictionary<int, EnemyItem>(40);
        private Dictionary<int, PlayerBallItem> ballNodes = new Dictionary<int, PlayerBallItem>(4);
        private Dictionary<int, EnemyBulletItem> bulletNodes = new Dictionary<int, EnemyBulletItem>(40);
        private Dictionary<int, ItemDropItem> itemDropNodes = new Dictionary<int, ItemDropItem>(10);
        private Dictionary<int, PowerUpItem> powerUpNodes = new Dictionary<int, PowerUpItem>(10);

        /// <summary>
        /// Links a power-up's Id to the particle system it borrowed from one of the three queues
        /// below, so the system can be returned to the right queue on removal.
        /// </summary>
        private Dictionary<int, ParticleSystem> powerUpParticles = new Dictionary<int, ParticleSystem>(4);
        
        private Quasar.Particles.ParticleSystem blood;
        private Quasar.Particles.ParticleSystem bloodHit;
        private Quasar.Particles.ParticleSystem smokePuff;
        private GroupedAudio splatSound;
        private GroupedAudio hitBloodSound;
        private Audio cashSound;
        private Audio healthSound;

        private Audio pickupSound;
        private Audio quakeSound;
        private Audio explosionSound;

        /// <summary>
        /// Cache of particle systems by resource name, filled lazily by GetShotParticle. One system
        /// per name serves every burst of that effect.
        /// </summary>
        private Dictionary<string, ParticleSystem> shotParticles = new Dictionary<string, ParticleSystem>(20);
        private Element shotParticlesNode;

        /// <summary>
        /// Cache of pooled sounds by effect name, filled lazily by GetSound.
        /// </summary>
        private Dictionary<string, Audio> sounds = new Dictionary<string, Audio>(20);

        private CustomPool<PlayerBallItem> ballsPool;

        Element powerUpParticlesNode;
        /// <summary>
        /// Free lists of preloaded power-up effects (the constructor enqueues four of each) with
        /// emitters off. A power-up that spawns while its queue is empty gets no effect.
        /// </summary>
        private Queue<ParticleSystem> teslaParticlesList = new Queue<ParticleSystem>(3);
        private Queue<ParticleSystem> molotovParticlesList = new Queue<ParticleSystem>(3);
        private Queue<ParticleSystem> toxicParticlesList = new Queue<ParticleSystem>(3);
        private ParticleSystem explosionParticles;
        private ParticleSystem earthquakeParticles;

        public StageScene(Logic.Stage stage) 
        {
            this.stage = stage;

            stage.OnEnemySpawn += OnEnemySpawn;
            stage.OnEnemyRemoved += OnEnemyRemoved;

            stage.OnPlayerBallSpawn += OnBallSpawn;
            stage.OnPlayerBallRemoved += OnBallRemoved;
            stage.OnEnemyBulletSpawn += OnBulletSpawn;
            stage.OnEnemyInvoke += OnEnemyInvoke;
            stage.OnEnemyBulletRemoved += OnBulletRemoved;

            stage.OnItemDropRemoved += OnItemDropRemoved;
            stage.OnItemDropSpawn += OnItemDropSpawn;

            stage.OnEnemyDamaged += OnEnemyDamaged;

            stage.OnInstantHitAttack += OnInstantHitAttack;
            stage.OnEnemyDeath += OnEnemyDeath;

            stage.OnPowerUpSpawn += OnPowerUpSpawn;
            stage.OnPowerUpRemoved += OnPowerUpRemoved;
            stage.OnBombExplode += OnBombExplode;

            stage.Player.OnDamaged += OnPlayerDamaged;
            stage.Player.OnHit += OnPlayerHit;

            stage.OnEarthquake += OnEarthquake;

            stage.Player.OnChargedAttackHit += OnChargedAttackHit;

            stage.OnAddMoney += OnAddMoney;
            stage.OnAddHealth += OnAddHealth;

            // Children are added to the scene in this order: background, camera, then the enemy,
            // bullet, ball, drop and power-up containers, then the player.
            Add(BackgroundManager.LoadBackground(BackgroundManager.RandomBG));

            gameCamera = new GameCamera(stage);
            Add(gameCamera);
            Camera = gameCamera;

            enemies = new Element();
            Add(enemies);

            bullets = new Element();
            Add(bullets);

            // The pool receives this scene as its ICreator, whose explicit Create builds a new
            // PlayerBallItem for the stage.
            ballsPool = new CustomPool<PlayerBallItem>(this, 4);
            balls = new Element();
            Add(balls);

            dropItems = new Element();
            Add(dropItems);

            powerUps = new Element();
            Add(powerUps);

            Add(new PlayerItem(stage));
            
            Light globalAmbient = new Light();
            globalAmbient.Ambient = new Vector3(1,1,1);
            addLight(globalAmbient);

            blood = ParticleSystem.Load("BloodSplat");
            bloodHit = ParticleSystem.Load("BloodHit");
            Add(blood);
            Add(bloodHit);

            smokePuff = ParticleSystem.Load("DustAppear");
            Add(smokePuff);

            Add(new ComboItem(stage));

            shotParticlesNode = new Element();
            Add(shotParticlesNode);

            // Filled with its pooled children before being added to the scene.
            powerUpParticlesNode = new Element();

            for (int i = 0; i < 4; i++)
            {
                ParticleSystem ps = ParticleSystem.Load("Electro");
                ps.EnableEmitters = false;
                teslaParticlesList.Enqueue(ps);
                powerUpParticlesNode.addChild(ps);
            }

            for (int i = 0; i < 4; i++)
            {
                ParticleSystem ps = ParticleSystem.Load("Molotov");
                ps.EnableEmitters = false;
                molotovParticlesList.Enqueue(ps);
                powerUpParticlesNode.addChild(ps);
            }

            for (int i = 0; i < 4; i++)
            {
                ParticleSystem ps = ParticleSystem.Load("Toxic");
                ps.EnableEmitters = false;
                toxicParticlesList.Enqueue(ps);
                powerUpParticlesNode.addChild(ps);
            }

            this.explosionParticles = ParticleSystem.Load("Explode");
            this.earthquakeParticles = ParticleSystem.Load("Earthquake");

            this.powerUpParticlesNode.addChild(this.explosionParticles);
            this.powerUpParticlesNode.addChild(this.earthquakeParticles);

            this.Add(this.powerUpParticlesNode);

            // Each grouped sound collects several splat variants under one Start call.
            splatSound = new GroupedAudio();
            splatSound.AddAudio(SoundEffectManager.SoundEffects["Splat/splat1"]);
            splatSound.AddAudio(SoundEffectManager.SoundEffects["Splat/splat3"]);

            hitBloodSound = new GroupedAudio();
            hitBloodSound.AddAudio(SoundEffectManager.SoundEffects["Splat/splat2"]);
            hitBloodSound.AddAudio(SoundEffectManager.SoundEffects["Splat/splat4"]);
            hitBloodSound.AddAudio(SoundEffectManager.SoundEffects["Splat/splat5"]);

            cashSound = new PooledAudio(SoundEffectManager.SoundEffects["CashShort"], 2);
            healthSound = new PooledAudio(SoundEffectManager.SoundEffects["Food"], 2);
            pickupSound = new PooledAudio(SoundEffectManager.SoundEffects["ItemPickup"], 4);

            quakeSound = new SimpleAudio(SoundEffectManager.SoundEffects["Powerups/Earthquake"]);
            explosionSound = new PooledAudio(SoundEffectManager.SoundEffects["Explosion"]);

            // Loads every shot and hit particle system that any enemy attack names now, so the
            // first use during play does not load it. The return values are not needed; only the
            // cache side effect is.
            foreach (var attributes in EnemyAttributesManager.Attributes)
            {
                foreach (var attack in attributes.Value.Attacks)
                {
                    if (attack.HasShotParticleSystem)
                        GetShotParticle(attack.ShotParticleSystem);

                    if (attack.HasHitParticleSystem)
                        GetShotParticle(attack.HitParticleSystem);
                }
            }
        }

        void OnEnemyInvoke(Stage s, Enemy enemy, EnemyAttackAttributes attack)
        {
            if (attack.HasShotParticleSystem)
            {
                this.GetShotParticle(attack.ShotParticleSystem).Burst(enemy.WorldPosition);
            }
        }

        void OnEarthquake(Stage s)
        {
            this.quakeSound.Start();
        }

        void OnAddHealth(Stage s, ItemDrop itemDrop, int amount)
        {
            this.healthSound.Start();
        }

        void OnAddMoney(Stage s, ItemDrop itemDrop, int amount)
        {
            this.cashSound.Start();
        }

        void OnChargedAttackHit(Enemy target, int chargeCount)
        {

        }

        void OnEnemyDamaged(Stage s, Enemy enemy)
        {
            this.hitBloodSound.Start();
            this.bloodHit.Burst(enemy.WorldPosition);
        }

        void OnBombExplode(Stage s, Player player)
        {
            this.explosionParticles.Burst(player.WorldPosition);
            this.explosionSound.Start();
        }

        /// <summary>
        /// Loads a system on first request, attaches it under shotParticlesNode and caches it;
        /// later calls with the same name return that same instance.
        /// </summary>
        ParticleSystem GetShotParticle(string name)
        {
            ParticleSystem particleSystem;
            if (!shotParticles.TryGetValue(name, out particleSystem))
            {
                particleSystem = ParticleSystem.Load(name);
                this.shotParticlesNode.addChild(particleSystem);
                shotParticles.Add(name, particleSystem);
            }

            return particleSystem;
        }

        /// <summary>
        /// Creates a PooledAudio (built with 2, like the cash and health sounds) the first time a
        /// name is seen and reuses it afterwards. An unknown name fails in the SoundEffects lookup.
        /// </summary>
        Audio GetSound(string name)
        {
            Audio sound;
            if (!sounds.TryGetValue(name, out sound))
            {
                sound = new PooledAudio(SoundEffectManager.SoundEffects[name], 2);
                sounds.Add(name, sound);
            }

            return sound;
        }

        void OnPlayerHit(Player player, Enemy enemy, EnemyAttackAttributes attack, int damage)
        {
            this.hitBloodSound.Start();

            if (attack.HasHitParticleSystem)
            {
                this.GetShotParticle(attack.HitParticleSystem).Burst(player.WorldPosition);
            }
        }

        /// <summary>
        /// The blood burst is skipped while the shield is up; OnPlayerHit still plays the hit
        /// sound.
        /// </summary>
        void OnPlayerDamaged(Player player, int damage)
        {
            if (!player.IsShieldActive)
            {
                this.bloodHit.Burst(player.WorldPosition);
            }
        }

        /// <summary>
        /// The node is detached and disposed. Any borrowed effect has its emitters turned off and
        /// goes back to its own queue, where OnPowerUpSpawn can reuse it. Timed bombs and mines get
        /// an explosion burst and sound at their position instead.
        /// </summary>
        void OnPowerUpRemoved(Stage s, PowerUpEntity p)
        {
            PowerUpItem pNode;
            if (this.powerUpNodes.TryGetValue(p.Id, out pNode))
            {
                this.powerUpNodes.Remove(p.Id);
                this.powerUps.removeChild(pNode);
                pNode.Dispose();
            }

            switch (p.PowerUpType)
            {
                case PowerUpEntity.EntityType.TeslaTurret:
                    {
                        ParticleSystem ps;
                        // There is no entry when the queue was empty at spawn time, and then there
                        // is nothing to return.
                        if (this.powerUpParticles.TryGetValue(p.Id, out ps))
                        {
                            this.powerUpParticles.Remove(p.Id);
                            ps.EnableEmitters = false;
                            this.teslaParticlesList.Enqueue(ps);
                        }
                    }
                    break;
                case PowerUpEntity.EntityType.Molotov:
                    {
                        ParticleSystem ps;
                        if (this.powerUpParticles.TryGetValue(p.Id, out ps))
                        {
                            this.powerUpParticles.Remove(p.Id);
                            ps.EnableEmitters = false;
                            this.molotovParticlesList.Enqueue(ps);
                        }
                    }
                    break;
                case PowerUpEntity.EntityType.FakeBomb:
                    {
                        ParticleSystem ps;
                        if (this.powerUpParticles.TryGetValue(p.Id, out ps))
                        {
                            this.powerUpParticles.Remove(p.Id);
                            ps.EnableEmitters = false;
                            this.toxicParticlesList.Enqueue(ps);
                        }
                    }
                    break;
                case PowerUpEntity.EntityType.TimeBomb:
                case PowerUpEntity.EntityType.ProximityMine:
                    {
                        this.explosionParticles.Burst(p.WorldPosition);
                        this.explosionSound.Start();
                    }
                    break;
                default:
                    break;
            }
        }

        void OnPowerUpSpawn(Stage s, PowerUpEntity p)
        {
            var pNode = new PowerUpItem(s, p);
            this.powerUps.addChild(pNode);
            this.powerUpNodes.Add(p.Id, pNode);

            // Each effect is taken from its queue only if one is free and is recorded under the
            // power-up's Id. The small offsets place the Tesla and toxic effects above the item
            // and slightly forward in z.
            switch (p.PowerUpType)
            {
                case PowerUpEntity.EntityType.TeslaTurret:
                    {
                        if (this.teslaParticlesList.Count > 0)
                        {
                            var newPs = this.teslaParticlesList.Dequeue();
                            newPs.Transform.Translation = p.WorldPosition + new Vector3(0, 0.55f, 0.01f);
                            newPs.EnableEmitters = true;
                            this.powerUpParticles.Add(p.Id, newPs);
                        }
                    }
                    break;
                case PowerUpEntity.EntityType.Molotov:
                    {
                        if (this.molotovParticlesList.Count > 0)
                        {
                            var newPs = this.molotovParticlesList.Dequeue();
                            newPs.Transform.Translation = p.WorldPosition;
                            newPs.EnableEmitters = true;
                            this.powerUpParticles.Add(p.Id, newPs);
                        }
                    }
                    break;
                case PowerUpEntity.EntityType.FakeBomb:
                    {
                        if (this.toxicParticlesList.Count > 0)
                        {
                            var newPs = this.toxicParticlesList.Dequeue();
                            newPs.Transform.Translation = p.WorldPosition + new Vector3(0, 0.2f, 0.01f);
                            newPs.EnableEmitters = true;
                            this.powerUpParticles.Add(p.Id, newPs);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        void OnEnemyDeath(Stage s, Enemy enemy)
        {
            this.splatSound.Start();
            this.blood.Burst(enemy.WorldPosition + new Vector3(0,0.2f, 0));
            
            if (enemy.Attributes.HasDieSound)
            {
                var sound = GetSound(enemy.Attributes.DieSound);
                // The pitch varies between 0.8 and 1.2 so that repeated deaths do not sound
                // identical; the same range is used for bullet, attack, appear and growl sounds.
                sound.Speed = GameMath.Random.NextFloat(0.8f, 1.2f);
                sound.Start();
            }
        }

        void OnItemDropSpawn(Stage s, ItemDrop itemDrop)
        {
            var itemDropNode = new ItemDropItem(s, itemDrop);
            this.dropItems.addChild(itemDropNode);
            this.itemDropNodes.Add(itemDrop.Id, itemDropNode);
            this.smokePuff.Burst(itemDrop.WorldPosition + new Vector3(0,0.2f,0));
        }

        void OnItemDropRemoved(Stage s, ItemDrop itemDrop)
        {
            // Health and money pickups are left out because OnAddHealth and OnAddMoney already
            // play their own sounds. Other drops get the pickup sound at speed 1 ± 0.2.
            if (itemDrop.ItemType != ItemDrop.DropType.Health && itemDrop.ItemType != ItemDrop.DropType.Money)
            {
                this.pickupSound.Speed = 1 + GameMath.Random.NextFloat(-0.2f, 0.2f);
                this.pickupSound.Start();
            }
            

            ItemDropItem itemNode;
            if (this.itemDropNodes.TryGetValue(itemDrop.Id, out itemNode))
            {
                this.itemDropNodes.Remove(itemDrop.Id);
                this.dropItems.removeChild(itemNode);
            }
        }

        void OnBallRemoved(Stage s, PlayerBall ball)
        {
            PlayerBallItem node;

            // ClearBall runs before the node goes back to the pool, so a later Fetch followed by
            // SetBall starts from a node no longer tied to the removed ball.
            if (this.ballNodes.TryGetValue(ball.Id, out node))
            {
                this.ballNodes.Remove(ball.Id);
                this.balls.removeChild(node);
                node.ClearBall();
                this.ballsPool.Insert(node);
            }
        }

        void OnBallSpawn(Stage s, PlayerBall ball)
        {
            // The ball node comes from the pool rather than being newly built each time.
            var ballNode = this.ballsPool.Fetch();
            ballNode.SetBall(ball);
            this.balls.addChild(ballNode);
            this.ballNodes.Add(ball.Id, ballNode);
        }

        void OnBulletRemoved(Stage s, EnemyBullet bullet)
        {
            EnemyBulletItem node;

            // Ids with no node are ignored, so removing an unknown bullet does nothing.
            if (bulletNodes.TryGetValue(bullet.Id, out node))
            {
                this.bulletNodes.Remove(bullet.Id);
                this.bullets.removeChild(node);
            }
        }

        /// <summary>
        /// The shot effect and sound start at the bullet's spawn position before its node is
        /// created.
        /// </summary>
        void OnBulletSpawn(Stage s, EnemyBullet bullet)
        {
            if (bullet.Attack.HasShotParticleSystem)
            {
                this.GetShotParticle(bullet.Attack.ShotParticleSystem).Burst(bullet.WorldPosition);
            }

            if (bullet.Attack.HasSound)
            {
                var sound = GetSound(bullet.Attack.Sound);
                sound.Speed = GameMath.Random.NextFloat(0.8f, 1.2f);
                sound.Start();
            }

            var bulletNode = new EnemyBulletItem(s, bullet);
            this.bullets.addChild(bulletNode);
            this.bulletNodes.Add(bullet.Id, bulletNode);
        }

        /// <summary>
        /// No node is created; an instant hit only shows its shot effect at the enemy and plays its
        /// sound.
        /// </summary>
        void OnInstantHitAttack(Stage s, Enemy enemy, EnemyAttackAttributes attack)
        {
            if (attack.HasShotParticleSystem)
            {
                this.GetShotParticle(attack.ShotParticleSystem).Burst(enemy.WorldPosition);
            }

            if (attack.HasSound)
            {
                var sound = GetSound(attack.Sound);
                sound.Speed = GameMath.Random.NextFloat(0.8f, 1.2f);
                sound.Start();
            }
        }

        void OnEnemyRemoved(Stage s, Enemy enemy)
        {
            EnemyItem enemyNode;

            if (this.enemyNodes.TryGetValue(enemy.Id, out enemyNode))
            {
                this.enemyNodes.Remove(enemy.Id);
                this.enemies.removeChild(enemyNode);
            }
        }

        void OnEnemySpawn(Stage s, Enemy enemy)
        {
            // The constructor of EnemyItem subscribes the node to the enemy's attack and death
            // events.
            var enemyNode = new EnemyItem(s, enemy);
            this.enemies.addChild(enemyNode);
            this.enemyNodes.Add(enemy.Id, enemyNode);
            this.smokePuff.Burst(enemy.WorldPosition + new Vector3(0, 0.2f, 0));

            if (enemy.Attributes.HasAppearSound)
            {
                var sound = GetSound(enemy.Attributes.AppearSound);
                sound.Speed = GameMath.Random.NextFloat(0.8f, 1.2f);
                sound.Start();
            }
        }

        /// <summary>
        /// Stage time, in seconds, at which a growl last played; growls are paced against it.
        /// </summary>
        private float lastGrowl = 0;
        public override void Update()
        {
            int aliveCount = stage.AliveEnemiesCount;
            if (aliveCount > 0)
            {
                // t = clamp(alive / 20) to [0, 1], so 20 or more living enemies give t = 1. The
                // interval is GameMath.Interpolate between 5 and 2 at t; for example, 10 alive
                // gives t = 0.5.
                var interval = GameMath.Interpolate(5f, 2f, GameMath.Clamp(0f, 1f, aliveCount / 20.0f));
                if (stage.Timer.TotalTimeSeconds - this.lastGrowl > interval)
                {
                    // Picks a position among the living enemies, then walks stage.Enemies counting
                    // only those with IsAlive until that position is reached.
                    int randIndex = GameMath.Random.Next(aliveCount);
                    int aliveIndex = 0;
                    foreach (var enemy in stage.Enemies)
                    {
                        if (enemy.IsAlive)
                        {
                            if (aliveIndex == randIndex)
                            {
                                if (enemy.Attributes.HasGrowlSound)
                                {
                                    var sound = GetSound(enemy.Attributes.GrowlSound);
                                    sound.Speed = GameMath.Random.NextFloat(0.8f, 1.2f);
                                    sound.Start();
                                    // The timer resets only when a growl actually plays. If the
                                    // chosen enemy has no growl sound, another pick is made on the
                                    // next update instead of waiting a full interval.
                                    this.lastGrowl = stage.Timer.TotalTimeSeconds;
                                }
                                break;
                            }
                            else
                                aliveIndex++;
                        }
                    }
                }
            }

            // Earthquake particles emit exactly while the stage reports an earthquake, and this is
            // set again on every update.
            this.earthquakeParticles.EnableEmitters = this.stage.IsEarthquakeGoingOn;

            base.Update();
        }

        public override void Render()
        {
            base.Render();
            // Debug shapes are drawn after the scene and then cleared, so each shape queued during
            // a frame draws only for that frame.
            DebugGeometry.Render();
            DebugGeometry.Clear();
        }

        public override void Dispose()
        {
            this.stage = null;
            base.Dispose();
        }

        PlayerBallItem ICreator<PlayerBallItem>.Create()
        {
            return new PlayerBallItem(this.stage);
        }
    }
}
