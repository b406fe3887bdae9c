/*
 * Maps each power-up entity type to one shared AI object and defines the hooks that AI runs for
 * each entity. Since a single instance serves every entity of its type, FakePlayerAI keeps
 * per-entity state in a dictionary keyed by entity Id. It fills that state from a pool in
 * AttachToPowerUp and returns it in DetachFromPowerUp. Attach has to come before Update, because
 * Update indexes the dictionary directly. FakePlayerAI moves the entity in a random direction,
 * bounces it off the arena edges, and removes it once a lifespan based on the shop's secondary
 * skill level has passed.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Global;
using ZombieFootball.Logic.Mode.Arcade;
using ZombieFootball.Logic.PowerUp;

namespace ZombieFootball.Logic
{
    abstract class PowerUpAI
    {
        private static Dictionary<PowerUpEntity.EntityType, PowerUpAI> powerUpAIs;

        static PowerUpAI()
        {
            // Count is used only as the initial capacity. It has no AI of its own.
            powerUpAIs = new Dictionary<PowerUpEntity.EntityType, PowerUpAI>((int)PowerUpEntity.EntityType.Count);
            powerUpAIs.Add(PowerUpEntity.EntityType.Missile, new MissileAI());
            powerUpAIs.Add(PowerUpEntity.EntityType.TimeBomb, new TimeBombAI());
            powerUpAIs.Add(PowerUpEntity.EntityType.ProximityMine, new ProximityMineAI());
            powerUpAIs.Add(PowerUpEntity.EntityType.Molotov, new MolotovAI());
            powerUpAIs.Add(PowerUpEntity.EntityType.Turret, new TurretAI());
            powerUpAIs.Add(PowerUpEntity.EntityType.TurretShot, new TurretShotAI());
            powerUpAIs.Add(PowerUpEntity.EntityType.TeslaTurret, new TeslaTurretAI());
            powerUpAIs.Add(PowerUpEntity.EntityType.FakePlayer, new FakePlayerAI());
            powerUpAIs.Add(PowerUpEntity.EntityType.FakeBomb, new FakeBombAI());
            powerUpAIs.Add(PowerUpEntity.EntityType.HealthRegen, new HealthRegenAI());
            powerUpAIs.Add(PowerUpEntity.EntityType.IceShield, new IceShieldAI());
        }

        public static PowerUpAI GetPowerUpAI(PowerUpEntity.EntityType type)
        {
            PowerUpAI ai = null;
            // On a miss, TryGetValue leaves ai null. Any type not registered above, such as Count,
            // therefore returns null, and callers must handle that.
            powerUpAIs.TryGetValue(type, out ai);
            return ai;
        }

        public abstract void Update(PowerUpEntity entity);

        public virtual void AttachToPowerUp(PowerUpEntity entity, object parameters)
        {
        }

        public virtual void DetachFromPowerUp(PowerUpEntity entity)
        {
        }
    }
}

namespace ZombieFootball.Logic.PowerUp
{
    class FakePlayerAI : PowerUpAI
    {
        private class FakePlayerData
        {
            public Vector2 direction;
            public long startTime;

            public void Initialize(Vector2 direction, long startTime)
            {
                this.direction = direction;
                this.startTime = startTime;
            }
        }

        /// <summary>
        /// Keyed by entity Id. Add throws if the same Id is attached again before it is detached.
        /// </summary>
        private Dictionary<int, FakePlayerData> entityData = new Dictionary<int, FakePlayerData>(10);

        public override void AttachToPowerUp(PowerUpEntity entity, object parameters)
        {

            FakePlayerData data = Quasar.GameUtils.Logic.Pool<FakePlayerData>.Fetch();
            data.Initialize(
                GameMath.VectorFromAngle(GameMath.RandomAngle()), 
                entity.Stage.Timer.TotalTime);

            // Records the start time so that Update can measure the lifespan with Timer.TimeSince.
            entityData.Add(entity.Id, data);

            base.AttachToPowerUp(entity, parameters);
        }

        public override void DetachFromPowerUp(PowerUpEntity entity)
        {
            FakePlayerData data;
            // Data goes back to the pool only if it was found. Remove on a missing Id does
            // nothing.
            if (entityData.TryGetValue(entity.Id, out data))
            {
                Quasar.GameUtils.Logic.Pool<FakePlayerData>.Insert(data);
            }

            // Stops the body so the entity does not keep its last velocity after detaching.
            entity.Body.LinearVelocity = Vector2.Zero;
            entityData.Remove(entity.Id);
            
            base.DetachFromPowerUp(entity);
        }

        public override void Update(PowerUpEntity entity)
        {
            FakePlayerData data = entityData[entity.Id];

            // Each axis flips only when the entity is past the half-size edge and still heading
            // outward. This stops an entity that is already returning from being flipped again on
            // every frame.
            if (entity.Position.X > GameGlobals.ArenaSize.X * 0.5f && data.direction.X > 0)
                data.direction.X = -data.direction.X;

            if (entity.Position.X < -GameGlobals.ArenaSize.X * 0.5f && data.direction.X < 0)
                data.direction.X = -data.direction.X;

            if (entity.Position.Y > GameGlobals.ArenaSize.Y * 0.5f && data.direction.Y > 0)
                data.direction.Y = -data.direction.Y;

            if (entity.Position.Y < -GameGlobals.ArenaSize.Y * 0.5f && data.direction.Y < 0)
                data.direction.Y = -data.direction.Y;

            entity.Body.LinearVelocity = data.direction * GameGlobals.PowerUp_FakePlayerSpeed;

            // The lifespan is read again on every update from the current SecondarySkillLevel.
            // When it is exceeded, the entity is handed to the stage for removal.
            if (entity.Stage.Timer.TimeSince(data.startTime) > GameGlobals.PowerUp_FakePlayerLifespan(ShopManager.Instance.SecondarySkillLevel))
            {
                entity.Stage.RemovePowerUpEntity(entity);
            }
        }
    }

}
