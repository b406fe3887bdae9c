/*
 * Runs one arena session. It owns the zero-gravity Farseer world, the stage timer, the wave
 * manager and the live lists of enemies, player balls, enemy bullets, item drops and power-up
 * entities, each drawn from a pool that uses this stage as its factory. Update advances the timer,
 * flushes entities queued for removal, then drives the cycle WaveStarting → Playing → WaveEnded →
 * WaveStarting; the move out of Playing comes from the wave manager's end callback. Removal is
 * always deferred through the removePending lists, so the live lists are not changed while being
 * iterated. SetPlayer must run before StartGame or Update, which both use the player.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Logic.Mode;
using ZombieFootball.Logic.Waves;
using ZombieFootball.Logic.PowerUp;
using ZombieFootball.Logic.Mode.Arcade;

namespace ZombieFootball.Logic
{
    /// <summary>
    /// The ICreator implementations at the end build each pooled entity type bound to this stage;
    /// the constructor passes the stage to every CustomPool as its creator.
    /// </summary>
    class Stage : IStage, IDisposable, ICreator<Enemy>, ICreator<PlayerBall>, ICreator<EnemyBullet>, ICreator<ItemDrop>, ICreator<PowerUpEntity>
    {
        /// <summary>
        /// Stage-timer units that pass between entering WaveStarting and StartWave;
        /// WaveStartTimeLeft counts down from it.
        /// </summary>
        private const long WAVE_START_COUNTDOWN = 3000;
        /// <summary>
        /// Length of the pause after a wave ends before EndWave advances to the next wave;
        /// WaveEndTimeLeft counts down from it.
        /// </summary>
        public const long WAVE_END_COUNTDOWN = 4000;

        public delegate void StageHandler(Stage s);
        public delegate void PlayerHandler(Stage s, Player player);
        public delegate void EnemyHandler(Stage s, Enemy enemy);
        public delegate void PlayerBallHandler(Stage s, PlayerBall ball);
        public delegate void EnemyBulletHandler(Stage s, EnemyBullet bullet);
        public delegate void EnemyAttackHandler(Stage s, Enemy enemy, EnemyAttackAttributes attack);
        public delegate void ItemDropHandler(Stage s, ItemDrop itemDrop);
        public delegate void ItemDropPickHandler(Stage s, ItemDrop itemDrop, int amount);
        public delegate void PowerUpEntityHandler(Stage s, PowerUpEntity p);
        public delegate void WaveHandler(Stage s, int wave);

        private StageState state;
        private Timer stageTimer = new Timer();
        /// <summary>
        /// Timer stamps taken when the start and end countdowns begin; the TimeLeft properties
        /// measure from these.
        /// </summary>
        private long waveStartTime, waveEndTime;
        private WaveManager waveManager;
        private World world;

        /// <summary>
        /// Live entities; entries stay here until RemovePendingEntities runs, so a dead or finished
        /// entity can still be listed for the rest of a frame.
        /// </summary>
        private List<Enemy> enemies = new List<Enemy>(40);
        private List<PlayerBall> playerBalls = new List<PlayerBall>(4);
        private List<EnemyBullet> enemyBullets = new List<EnemyBullet>(4);
        private List<ItemDrop> itemDrops = new List<ItemDrop>(10);
        private List<PowerUpEntity> powerUpEntities = new List<PowerUpEntity>(10);

        /// <summary>
        /// Removal queues, filled during a frame and emptied at the start of the next Update or in
        /// Dispose.
        /// </summary>
        private List<Enemy> removePendingEnemies = new List<Enemy>(4);
        private List<PlayerBall> removePendingPlayerBalls = new List<PlayerBall>(4);
        private List<EnemyBullet> removePendingEnemyBullets = new List<EnemyBullet>(4);
        private List<ItemDrop> removePendingItemDrops = new List<ItemDrop>(4);
        private List<PowerUpEntity> removePendingPowerUpEntities = new List<PowerUpEntity>(4);

        /// <summary>
        /// Read by IsEarthquakeGoingOn and overwritten with the current total time by
        /// PerformEarthquake.
        /// </summary>
        private long earthquakeStartTime = -5000;
       
        public event PlayerHandler OnPlayerDeath;
        public event EnemyHandler OnEnemyDeath;
        public event EnemyHandler OnEnemyRemoved;
        public event EnemyHandler OnEnemySpawn;
        public event PlayerHandler OnBombExplode;
        public event EnemyAttackHandler OnEnemyInvoke;
        public event PlayerBallHandler OnPlayerBallRemoved;
        public event PlayerBallHandler OnPlayerBallSpawn;
        public event EnemyBulletHandler OnEnemyBulletRemoved;
        public event EnemyBulletHandler OnEnemyBulletSpawn;
        public event EnemyHandler OnEnemyDamaged;
        public event ItemDropHandler OnItemDropRemoved;
        public event ItemDropHandler OnItemDropSpawn;
        public event ItemDropPickHandler OnAddMoney;
        public event ItemDropPickHandler OnAddScore;
        public event ItemDropPickHandler OnAddHealth;
        public event PowerUpEntityHandler OnPowerUpRemoved;
        public event PowerUpEntityHandler OnPowerUpSpawn;
        public event WaveHandler OnWaveEnd;
        public event WaveHandler OnWaveStart;
        public event WaveHandler OnWaveStarted;
        public event EnemyAttackHandler OnInstantHitAttack;
        public event StageHandler OnEarthquake;

        public StageState StageState { get { return state; } }
        public bool IsInPlayableState { get { return state == StageState.Playing; } }
        public Timer Timer { get { return stageTimer; } }
        /// <summary>
        /// Can go negative. Example: waveStartTime 10000 and total time 11200 give 10000 + 3000 −
        /// 11200 = 1800 left; Update calls StartWave once this reaches 0 or below.
        /// </summary>
        public long WaveStartTimeLeft { get { return waveStartTime + WAVE_START_COUNTDOWN - Timer.TotalTime; } }
        public long WaveEndTimeLeft { get { return waveEndTime + WAVE_END_COUNTDOWN - Timer.TotalTime; } }
        public WaveManager WaveManager { get { return waveManager; } }
        public ZombieFootball.Logic.Waves.WaveInstance WaveInstance { get { return waveManager.WaveInstance; } }
        public World World { get { return world; } }

        public Player Player { get { return player; } }
        public List<Enemy> Enemies { get { return enemies; } }
        public List<PlayerBall> PlayerBalls { get { return playerBalls; } }
        public List<EnemyBullet> EnemyBullets { get { return enemyBullets; } }
        public List<ItemDrop> ItemDrops { get { return itemDrops; } }
        public List<PowerUpEntity> PowerUpEntities { get { return powerUpEntities; } }

        public EntityHash EntityHash { get { return entityHash; } }

        /// <summary>
        /// Also requires the Playing state, so no earthquake is reported while paused, between
        /// waves or after the stage finishes.
        /// </summary>
        public bool IsEarthquakeGoingOn { get { return IsInPlayableState && Timer.TimeSince(earthquakeStartTime)< GameGlobals.EarthquakeDuration; } }
        /// <summary>
        /// Linear count, because the enemies list can still hold dead enemies waiting for removal.
        /// </summary>
        public int AliveEnemiesCount { get { int count = 0; foreach (Enemy e in enemies) if (e.IsAlive) count++; return count; } }

        private Player player;

        /// <summary>
        /// Counters only increase and are never reset, so each id handed out is distinct within one
        /// stage.
        /// </summary>
        private int nextEnemyId, nextBulletId, nextBallId, nextItemDropId, nextPowerUpEntityId;

        private CustomPool<Enemy> enemiesPool;
        private CustomPool<PlayerBall> playerBallsPool;
        private CustomPool<EnemyBullet> enemyBulletsPool;
        private CustomPool<ItemDrop> itemDropsPool;
        private CustomPool<PowerUpEntity> powerUpEntitiesPool;

        private EntityHash entityHash;

        /// <summary>
        /// A single instance reused for every missile; only missileId changes between missiles in
        /// PerformLaunchMissiles.
        /// </summary>
        private MissileInitData missileInitData = new MissileInitData();

        public Stage()
        {
            // Zero gravity, so bodies move only under applied forces and velocities. The iteration
            // counts are static Farseer settings, so they apply to every world in the process.
            world = new World(new Vector2(0f, 0f));
            FarseerPhysics.Settings.PositionIterations = 2;
            FarseerPhysics.Settings.VelocityIterations = 2;

            enemiesPool = new CustomPool<Enemy>(this, 10);
            playerBallsPool = new CustomPool<PlayerBall>(this, 10);
            enemyBulletsPool = new CustomPool<EnemyBullet>(this, 10);
            powerUpEntitiesPool = new CustomPool<PowerUpEntity>(this, 10);
            itemDropsPool = new CustomPool<ItemDrop>(this, 10);

            entityHash = new EntityHash(this);
            
            // The wave manager's end callback is the only path from Playing to WaveEnded.
            waveManager = new WaveManager(this);

            waveManager.OnWaveEnd += new WaveManager.WaveHandler(OnWaveEnded);
        }

        /// <summary>
        /// Each call builds a new Player and subscribes to its death, which is forwarded as
        /// OnPlayerDeath.
        /// </summary>
        public void SetPlayer(PlayerIndex playerIndex)
        {
            player = new Player(this, playerIndex);
            player.OnDeath += new Player.PlayerHandler(Player_OnPlayerDeath);
        }

        /// <summary>
        /// The timer is reset and resumed before waveStartTime is stamped, so the start countdown
        /// is measured from the fresh timer. The stage begins in WaveStarting, not Playing; the
        /// first wave actually starts in Update once the countdown expires.
        /// </summary>
        public void StartGame()
        {
            stageTimer.Reset();
            stageTimer.Resume();

            state = StageState.WaveStarting;

            player.Enabled = true;

            waveStartTime = stageTimer.CurrentTotalTime;

            waveManager.Start();

            if (OnWaveStart != null)
                OnWaveStart(this, waveManager.CurrentWave);
        }

        /// <summary>
        /// Only Playing can pause; calls during WaveStarting, WaveEnded or Finished do nothing.
        /// </summary>
        public void Pause()
        {
            if (state != StageState.Playing) return;

            stageTimer.Pause();
            state = StageState.Paused;
        }

        /// <summary>
        /// Only Paused can resume, and it always returns to Playing.
        /// </summary>
        public void Resume()
        {
            if (state != StageState.Paused) return;

            stageTimer.Resume();
            state = StageState.Playing;
        }

        /// <summary>
        /// Ignored unless Playing, so a wave end reported while paused or finished does not change
        /// state. Stamping waveEndTime starts the end countdown that Update checks.
        /// </summary>
        private void OnWaveEnded(int wave)
        {
            if (state == StageState.Playing)
            {
                state = StageState.WaveEnded;

                waveEndTime = stageTimer.TotalTime;

                if (OnWaveEnd != null)
                    OnWaveEnd(this, wave);
            }
        }

        public bool IsPaused { get { return state == StageState.Paused; } }
        public bool IsFinished { get { return state == StageState.Finished; } }

        /// <summary>
        /// The timer is not clocked while paused, so countdowns and the physics step interval
        /// exclude time spent paused.
        /// </summary>
        public void Update()
        {
            if (state != StageState.Paused)
                stageTimer.Clock();

            // Flushing first removes everything queued during the previous frame before any entity
            // updates this frame.
            RemovePendingEntities();

            switch (this.StageState)
            {
                // The state change happens before UpdateElements, so a wave that starts this frame
                // is already Playing when the wave manager would update.
                case StageState.WaveStarting:
                    if (WaveStartTimeLeft <= 0)
                        StartWave();
                    UpdateElements();
                    // The world steps by the timer's last interval in seconds, and forces are
                    // cleared after each step so they do not carry into the next frame.
                    world.Step(Timer.LastIntervalSeconds);
                    world.ClearForces();
                    
                    break;

                case StageState.Playing:
                    UpdateElements();
                    world.Step(Timer.LastIntervalSeconds);
                    world.ClearForces();

                    break;

                case StageState.WaveEnded:
                    if (WaveEndTimeLeft <= 0)
                        EndWave();
                    UpdateElements();
                    world.Step(Timer.LastIntervalSeconds);
                    world.ClearForces();

                    break;

                // Finished and Paused skip entity updates and physics; only the removal flush
                // above still runs.
                case StageState.Finished:
                    break;
                case StageState.Paused:
                    break;
            }
        }

        /// <summary>
        /// Guarded by the state so it acts once per wave end; it advances the wave manager,
        /// restarts the start countdown and tells listeners about the next wave.
        /// </summary>
        private void EndWave()
        {
            if (state == StageState.WaveEnded)
            {
                waveManager.NextWave();

                waveStartTime = stageTimer.CurrentTotalTime;
                state = StageState.WaveStarting;

                if (OnWaveStart != null)
                    OnWaveStart(this, waveManager.CurrentWave);
            }
        }

        /// <summary>
        /// Guarded by the state so the wave manager's StartWave runs once per countdown.
        /// </summary>
        private void StartWave()
        {
            if (state == StageState.WaveStarting)
            {
                waveManager.StartWave();

                state = StageState.Playing;

                if (OnWaveStarted != null)
                    OnWaveStarted(this, waveManager.CurrentWave);
            }
        }

        /// <summary>
        /// The spatial hash is refreshed before any entity updates, so entity queries during this
        /// pass use the hash built this frame.
        /// </summary>
        private void UpdateElements()
        {
            entityHash.Update();

            player.Update();

            // Index loops re-read Count each pass, so enemies or power-ups added during this loop,
            // for example by DoSpawnEnemyAttack, are also updated this frame; a foreach would
            // throw on such additions.
            for(int i=0; i<enemies.Count; i++)
            {
                enemies[i].Update();
            }

            // Balls and bullets return true from Update when they are done; they are only queued
            // here because removing inside a foreach would throw.
            foreach (PlayerBall b in playerBalls)
            {
                if (b.Update())
                    removePendingPlayerBalls.Add(b);
            }

            foreach (EnemyBullet b in enemyBullets)
            {
                if (b.Update())
                    removePendingEnemyBullets.Add(b);
            }

            foreach (ItemDrop d in itemDrops)
                d.Update();

            for (int i = 0; i < powerUpEntities.Count; i++)
			{
                powerUpEntities[i].Update();
            }

            // The wave manager advances only while Playing, so nothing it drives progresses during
            // either countdown.
            if (state == StageState.Playing)
                waveManager.Update();
        }

        /// <summary>
        /// Uniform point in the arena, which is centred on the origin: X lies in [−width/2,
        /// width/2] and Y likewise.
        /// </summary>
        public Vector2 GetRandomPosition()
        {
            return new Vector2(GameMath.Random.NextFloat(-GameGlobals.ArenaSize.X * 0.5f, GameGlobals.ArenaSize.X * 0.5f),
                GameMath.Random.NextFloat(-GameGlobals.ArenaSize.Y * 0.5f, GameGlobals.ArenaSize.Y * 0.5f));
        }

        /// <summary>
        /// Maps the unit square onto the arena. (0.5, 0.5) becomes the origin; with arena width 40,
        /// relPos.X 0.75 gives (0.75 − 0.5) × 40 = 10.
        /// </summary>
        public Vector2 RelativeToStagePosition(Vector2 relPos)
        {
            return new Vector2((relPos.X - 0.5f) * GameGlobals.ArenaSize.X,
                (relPos.Y - 0.5f) * GameGlobals.ArenaSize.Y);
        }

        /// <summary>
        /// Fetches a pooled enemy, gives it the next id, hooks its death to OnEnemyDeath, lists it
        /// and then notifies listeners.
        /// </summary>
        public void SpawnEnemy(EnemyAttributes attributes, Vector2 position, EnemyModifier modifier)
        {
            Enemy e = enemiesPool.Fetch();
            e.Init(position, nextEnemyId++, attributes, modifier);
            e.OnDeath += new Enemy.EnemyHandler(Enemy_OnDeath);
            enemies.Add(e);

            if (OnEnemySpawn != null)
                OnEnemySpawn(this, e);
        }

        private void Enemy_OnDeath(Enemy enemy)
        {
            if (OnEnemyDeath != null)
                OnEnemyDeath(this, enemy);
        }

        public void EnemyDamaged(Enemy enemy)
        {
            if (OnEnemyDamaged != null)
                OnEnemyDamaged(this, enemy);
        }

        /// <summary>
        /// Ball targets are cleared at once, but the enemy stays in the list until the next flush;
        /// queuing it twice is harmless because the flush skips entities already released.
        /// </summary>
        public void RemoveEnemy(Enemy enemy)
        {
            // clear target for player's balls aimed at this enemy
            foreach (PlayerBall b in playerBalls)
            {
                if (b.Target == enemy)
                    b.ClearTarget();
            }
            removePendingEnemies.Add(enemy);
        }

        /// <summary>
        /// A bullet that hits is only queued; it stays in enemyBullets until the next flush.
        /// </summary>
        private void EnemyBullet_OnHit(EnemyBullet bullet, Player player)
        {
            removePendingEnemyBullets.Add(bullet);
        }

        private void Player_OnPlayerDeath(Player player)
        {
            if (OnPlayerDeath != null)
                OnPlayerDeath(this, player);
        }

        /// <summary>
        /// The ball starts at the player's current position and is aimed at target.
        /// </summary>
        public PlayerBall ThrowPlayerBall(Enemy target, int comboCount)
        {
            PlayerBall b = playerBallsPool.Fetch();
            b.Init(player.Position, nextBallId++, comboCount, target);
            playerBalls.Add(b);

            if (OnPlayerBallSpawn != null)
                OnPlayerBallSpawn(this, b);

            return b;
        }

        public EnemyBullet ShootEnemyBullet(Enemy source, Entity target, EnemyAttackAttributes attack)
        {
            EnemyBullet bullet = enemyBulletsPool.Fetch();
            bullet.Init(nextBulletId++, source, target, attack);
            bullet.OnHit += new EnemyBullet.BulletHitHandler(EnemyBullet_OnHit);
            enemyBullets.Add(bullet);

            if (OnEnemyBulletSpawn != null)
                OnEnemyBulletSpawn(this, bullet);

            return bullet;
        }

        /// <summary>
        /// Applies no damage itself; it only raises OnInstantHitAttack, and target is not passed to
        /// listeners.
        /// </summary>
        public void DoInstantHitAttack(Enemy source, Entity target, EnemyAttackAttributes attack)
        {
            if (OnInstantHitAttack != null)
                OnInstantHitAttack(this, source, attack);
        }

        /// <summary>
        /// The spawned enemy goes through SpawnEnemy, so OnEnemySpawn fires before OnEnemyInvoke.
        /// </summary>
        public void DoSpawnEnemyAttack(Enemy source, EnemyAttackAttributes attack, EnemyAttributes attributes, Vector2 position, EnemyModifier modifier)
        {
            SpawnEnemy(attributes, position, modifier);

            if (OnEnemyInvoke != null)
                OnEnemyInvoke(this, source, attack);
        }

        /// <summary>
        /// Returns null when the skill cap blocks the drop, so callers must handle null. Only skill
        /// drops are limited: with a cap of 6 and six skill drops on the ground, a rolled skill
        /// returns null while health, money or score still drop.
        /// </summary>
        public ItemDrop DropItem(Enemy source)
        {
            ItemDrop.DropType type=ItemDrop.GetRandomDropType();

            // special logic: do not allow to drop skills when there are at least 6 skill drops available on arena

            if (type == ItemDrop.DropType.PrimarySkill || type==ItemDrop.DropType.SecondarySkill)
            {
                int count = 0;
                foreach (ItemDrop i in itemDrops)
                {
                    if (i.ItemType == ItemDrop.DropType.PrimarySkill ||
                        i.ItemType == ItemDrop.DropType.SecondarySkill)
                        count++;
                }

                if (count >= GameGlobals.MaxItemDropCount)
                    return null;
            }

            // The drop is placed 0.1 below the enemy's position on the Y axis.
            Vector2 position = source.Position;
            position.Y -= 0.1f;
            ItemDrop d = itemDropsPool.Fetch();
            d.Init(position, nextItemDropId++, type);
            d.OnPickUp += new ItemDrop.ItemDropHandler(ItemDrop_OnPickUp);
            itemDrops.Add(d);

            if (OnItemDropSpawn != null)
                OnItemDropSpawn(this, d);

            return d;
        }

        /// <summary>
        /// Health is applied to the player here; money and score are only announced through events,
        /// so listeners must credit them; skills go to the player. Every branch ends with the drop
        /// queued for removal.
        /// </summary>
        private void ItemDrop_OnPickUp(ItemDrop drop, Player player)
        {
            switch (drop.ItemType)
            {
                case ItemDrop.DropType.Health:
                    if (OnAddHealth != null)
                        OnAddHealth(this, drop, GameGlobals.ItemHealthAmount);

                    player.AddHealth(GameGlobals.ItemHealthAmount);
                    break;
                case ItemDrop.DropType.Money:
                    if (OnAddMoney != null)
                        OnAddMoney(this, drop, GameGlobals.ItemMoneyAmount);

                    break;
                case ItemDrop.DropType.Score:
                    if (OnAddScore != null)
                        OnAddScore(this, drop, GameGlobals.ItemScoreAmount);

                    break;
                case ItemDrop.DropType.PrimarySkill:
                    player.PickUpPrimarySkill(drop.PrimarySkillType);
                    break;
                case ItemDrop.DropType.SecondarySkill:
                    player.PickUpSecondarySkill(drop.SecondarySkillType);
                    break;
            }

            removePendingItemDrops.Add(drop);
        }

        /// <summary>
        /// Deferred like every other removal; the entity is taken out at the start of the next
        /// Update.
        /// </summary>
        public void RemovePowerUpEntity(PowerUpEntity pue)
        {
            removePendingPowerUpEntities.Add(pue);
        }

        public void RemoveDropItem(ItemDrop drop)
        {
            removePendingItemDrops.Add(drop);
        }

        /// <summary>
        /// Radius and damage both scale with the shop's primary skill level, and every entity
        /// returned by the hash query is damaged as an Enemy.
        /// </summary>
        public void PerformExplodeBomb()
        {
            List<Entity> nearEntities = entityHash.GetNearEntities(this.Player, GameGlobals.PrimaryPowerUp_BombExplodeRadius(ShopManager.Instance.PrimarySkillLevel));

            foreach (Enemy e in nearEntities)
            {
                e.Damage(GameGlobals.PrimaryPowerUp_BombDamage(ShopManager.Instance.PrimarySkillLevel)); 
            }

            if (OnBombExplode != null)
                OnBombExplode(this, player);
        }

        /// <summary>
        /// The missile count also scales with the primary skill level; missiles get missileId 0 to
        /// count − 1 through the shared init data.
        /// </summary>
        public void PerformLaunchMissiles()
        {
            int count=GameGlobals.PrimaryPowerUp_MissileCount(ShopManager.Instance.PrimarySkillLevel);

            for (int i = 0; i < count; i++)
			{
                PowerUpEntity missile = this.powerUpEntitiesPool.Fetch();
                missileInitData.missileId = i;
                missile.Init(this.Player.Position, nextPowerUpEntityId++, PowerUpEntity.EntityType.Missile, missileInitData);

                AddPowerUpEntity(missile);
            }
        }

        /// <summary>
        /// Each of these drop methods places a pooled power-up at the player's current position and
        /// lists it through AddPowerUpEntity.
        /// </summary>
        public void PerformDropMolotov()
        {
            PowerUpEntity powerUp = this.powerUpEntitiesPool.Fetch();
            powerUp.Init(this.Player.Position, nextPowerUpEntityId++, PowerUpEntity.EntityType.Molotov, null);

            AddPowerUpEntity(powerUp);
        }

        public void PerformDropProximityMine()
        {
            PowerUpEntity powerUp = this.powerUpEntitiesPool.Fetch();
            powerUp.Init(this.Player.Position, nextPowerUpEntityId++, PowerUpEntity.EntityType.ProximityMine, null);

            AddPowerUpEntity(powerUp);

        }

        public void PerformDropTimeBomb()
        {
            PowerUpEntity powerUp = this.powerUpEntitiesPool.Fetch();
            powerUp.Init(this.Player.Position, nextPowerUpEntityId++, PowerUpEntity.EntityType.TimeBomb, null);

            AddPowerUpEntity(powerUp);

        }

        public void PerformDropTurret()
        {
            PowerUpEntity powerUp = this.powerUpEntitiesPool.Fetch();
            powerUp.Init(this.Player.Position, nextPowerUpEntityId++, PowerUpEntity.EntityType.Turret, null);

            AddPowerUpEntity(powerUp);
        }

        /// <summary>
        /// Unlike the drop methods, the shot starts at the given position rather than at the
        /// player.
        /// </summary>
        public void PerformTurretShot(Vector2 position)
        {
            PowerUpEntity powerUp = this.powerUpEntitiesPool.Fetch();
            powerUp.Init(position, nextPowerUpEntityId++, PowerUpEntity.EntityType.TurretShot, null);

            AddPowerUpEntity(powerUp);
        }

        public void PerformDropTeslaTurret()
        {
            PowerUpEntity powerUp = this.powerUpEntitiesPool.Fetch();
            powerUp.Init(this.Player.Position, nextPowerUpEntityId++, PowerUpEntity.EntityType.TeslaTurret, null);

            AddPowerUpEntity(powerUp);
        }

        public void PerformDropFakePlayer()
        {
            PowerUpEntity powerUp = this.powerUpEntitiesPool.Fetch();
            powerUp.Init(this.Player.Position, nextPowerUpEntityId++, PowerUpEntity.EntityType.FakePlayer, null);

            AddPowerUpEntity(powerUp);
        }

        public void PerformDropFakeBomb()
        {
            PowerUpEntity powerUp = this.powerUpEntitiesPool.Fetch();
            powerUp.Init(this.Player.Position, nextPowerUpEntityId++, PowerUpEntity.EntityType.FakeBomb, null);

            AddPowerUpEntity(powerUp);
        }

        /// <summary>
        /// No entity is created; the effect lasts while IsEarthquakeGoingOn finds the time since
        /// this stamp below the earthquake duration.
        /// </summary>
        public void PerformEarthquake()
        {
            earthquakeStartTime = Timer.TotalTime;
            if (OnEarthquake != null)
                OnEarthquake(this);
        }

        public void PerformHealthRegen()
        {
            PowerUpEntity powerUp = this.powerUpEntitiesPool.Fetch();
            powerUp.Init(this.Player.Position, nextPowerUpEntityId++, PowerUpEntity.EntityType.HealthRegen, null);

            AddPowerUpEntity(powerUp);
        }

        public void PerformIceShield()
        {
            PowerUpEntity powerUp = this.powerUpEntitiesPool.Fetch();
            powerUp.Init(this.Player.Position, nextPowerUpEntityId++, PowerUpEntity.EntityType.IceShield, null);

            AddPowerUpEntity(powerUp);
        }

        /// <summary>
        /// Squared distance keeps the same ordering as distance without a square root. Returns null
        /// when no fake player exists; on a tie the earlier entity in the list wins.
        /// </summary>
        public PowerUpEntity GetNearestFakePlayer(Entity entity)
        {
            float minDist = float.MaxValue;
            PowerUpEntity nearest = null;
            float dist;
            foreach (PowerUpEntity p in this.powerUpEntities)
            {
                if (p.PowerUpType == PowerUpEntity.EntityType.FakePlayer)
                {
                    dist = Vector2.DistanceSquared(entity.Position, p.Position);
                    if (dist < minDist)
                    {
                        minDist = dist;
                        nearest = p;
                    }
                }
            }

            return nearest;
        }

        /// <summary>
        /// Same search as GetNearestFakePlayer, restricted to fake bombs.
        /// </summary>
        public PowerUpEntity GetNearestFakeBomb(Entity entity)
        {
            float minDist = float.MaxValue;
            PowerUpEntity nearest = null;
            float dist;
            foreach (PowerUpEntity p in this.powerUpEntities)
            {
                if (p.PowerUpType == PowerUpEntity.EntityType.FakeBomb)
                {
                    dist = Vector2.DistanceSquared(entity.Position, p.Position);
                    if (dist < minDist)
                    {
                        minDist = dist;
                        nearest = p;
                    }
                }
            }

            return nearest;
        }

        /// <summary>
        /// Every power-up creation path goes through here, so OnPowerUpSpawn fires exactly once per
        /// listed entity.
        /// </summary>
        private void AddPowerUpEntity(PowerUpEntity pue)
        {
            powerUpEntities.Add(pue);
            if (OnPowerUpSpawn != null)
                this.OnPowerUpSpawn(this, pue);
        }

        /// <summary>
        /// Skips the querying entity itself and dead enemies, so an enemy can use this to find
        /// another live one; returns null if none remain.
        /// </summary>
        public Enemy GetNearestEnemy(Entity entity)
        {
            Enemy res = null;
            float closestDist = float.MaxValue;

            Vector2 pos=entity.Position;
            float dist;

            foreach (Enemy e in enemies)
            {
                if (e==entity || !e.IsAlive) 
                    continue;

                dist = Vector2.DistanceSquared(pos, e.Position);

                if (dist < closestDist)
                {
                    closestDist = dist;
                    res = e;
                }                
            }

            return res;
        }

        /// <summary>
        /// Each queue is handled the same way: the Released check skips entities queued twice or
        /// already released, the entity leaves its live list, listeners are notified while it is
        /// still intact, and only then is it released and returned to its pool.
        /// </summary>
        private void RemovePendingEntities()
        {
            foreach (Enemy e in removePendingEnemies)
            {
                if (e.Released)
                    continue;

                enemies.Remove(e);

                if (OnEnemyRemoved != null)
                    OnEnemyRemoved(this, e);

                e.Release();
                enemiesPool.Insert(e);
            }
            // Clearing after the loop empties the queue for the next frame.
            removePendingEnemies.Clear();

            foreach (PlayerBall b in removePendingPlayerBalls)
            {
                if (b.Released)
                    continue;

                playerBalls.Remove(b);

                if (OnPlayerBallRemoved != null)
                    OnPlayerBallRemoved(this, b);

                b.Release();
                playerBallsPool.Insert(b);
            }
            removePendingPlayerBalls.Clear();

            foreach (EnemyBullet b in removePendingEnemyBullets)
            {
                if (b.Released)
                    continue;

                enemyBullets.Remove(b);

                if (OnEnemyBulletRemoved != null)
                    OnEnemyBulletRemoved(this, b);

                b.Release();
                enemyBulletsPool.Insert(b);
            }
            removePendingEnemyBullets.Clear();

            foreach (ItemDrop d in removePendingItemDrops)
            {
                if (d.Released)
                    continue;

                itemDrops.Remove(d);

                if (OnItemDropRemoved != null)
                    OnItemDropRemoved(this, d);

                d.Release();
                itemDropsPool.Insert(d);
            }
            removePendingItemDrops.Clear();

            foreach (PowerUpEntity p in removePendingPowerUpEntities)
            {
                if (p.Released)
                    continue;

                powerUpEntities.Remove(p);

                if (OnPowerUpRemoved != null)
                    OnPowerUpRemoved(this, p);

                p.Release();
                powerUpEntitiesPool.Insert(p);
            }
            removePendingPowerUpEntities.Clear();
        }

        /// <summary>
        /// Converts a 2D stage point to 3D with Y as height: (3, 4) becomes (3, 0, −4).
        /// </summary>
        public Vector3 WorldPosition(Vector2 stagePosition)
        {
            return new Vector3(stagePosition.X, 0, -stagePosition.Y);
        }

        /// <summary>
        /// Stops the timer and disables the player and every listed enemy; Update then does nothing
        /// beyond the removal flush.
        /// </summary>
        public void FinishStage()
        {
            state = StageState.Finished;
            stageTimer.Pause();
            this.Player.Enabled = false;
            foreach (Enemy e in enemies)
                e.Enabled = false;
        }

        ~Stage()
        {
            Dispose();
        }

        /// <summary>
        /// Queues every live entity and flushes them, so removal events fire and all entities
        /// return to their pools the same way as normal removal before the timer and some events
        /// are cleared.
        /// </summary>
        public void Dispose()
        {
            foreach (Enemy e in enemies)
                removePendingEnemies.Add(e);

            foreach (ItemDrop i in itemDrops)
                removePendingItemDrops.Add(i);

            foreach (EnemyBullet b in enemyBullets)
                removePendingEnemyBullets.Add(b);

            foreach (PlayerBall b in playerBalls)
                removePendingPlayerBalls.Add(b);

            foreach (PowerUpEntity p in powerUpEntities)
                removePendingPowerUpEntities.Add(p);

            RemovePendingEntities();

            stageTimer = null;
            OnPlayerDeath = null;
            OnEnemyDeath = null;
            OnEnemySpawn = null;
            state = StageState.Finished;
        }

        #region ICreator

        /// <summary>
        /// Called by the pools to construct entities; each one is bound to this stage.
        /// </summary>
        Enemy ICreator<Enemy>.Create()
        {
            return new Enemy(this);
        }

        PlayerBall ICreator<PlayerBall>.Create()
        {
            return new PlayerBall(this);
        }

        EnemyBullet ICreator<EnemyBullet>.Create()
        {
            return new EnemyBullet(this);
        }

        ItemDrop ICreator<ItemDrop>.Create()
        {
            return new ItemDrop(this);
        }

        PowerUpEntity ICreator<PowerUpEntity>.Create()
        {
            return new PowerUpEntity(this);
        }

        #endregion
    }
}
