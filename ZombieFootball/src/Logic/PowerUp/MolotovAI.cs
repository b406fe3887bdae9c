/*
 * Runs each placed molotov: it damages enemies within a fixed radius on a steady interval and
 * removes itself once its time runs out. Per-entity timing is kept in pooled records keyed by
 * entity id. A record is filled on attach, read on each update and returned to the pool on detach.
 * Update must therefore only run between an entity's attach and its detach.
 */
using System.Collections.Generic;
using ZombieFootball.Logic.PowerUp;
using ZombieFootball.Logic.Mode.Arcade;
using Quasar.GameUtils.Logic;

namespace ZombieFootball.Logic.PowerUp
{
    class MolotovAI : PowerUpAI
    {
        /// <summary>
        /// Timing kept for one molotov entity: when it was placed and when its last damage tick was
        /// scheduled.
        /// </summary>
        private class MolotovData
        {
            public long startTime;
            public long lastDamaged;

            /// <summary>
            /// Sets every field, so no value from an earlier use of a pooled object carries over.
            /// </summary>
            public void Initialize(long startTime)
            {
                this.startTime = startTime;
                lastDamaged = startTime;
            }
        }

        /// <summary>
        /// Maps entity id to its timing record. Add throws if an id is attached twice without a
        /// detach in between.
        /// </summary>
        Dictionary<int, MolotovData> entityData = new Dictionary<int, MolotovData>(10);

        public MolotovAI()
            : base()
        {
        }

        public override void AttachToPowerUp(PowerUpEntity entity, object parameters)
        {
            MolotovData data = Pool<MolotovData>.Fetch();
            data.Initialize(entity.Stage.Timer.TotalTime);

            entityData.Add(entity.Id, data);

            base.AttachToPowerUp(entity, parameters);
        }

        /// <summary>
        /// Tolerates ids that were never attached; the record goes back to the pool only if one was
        /// found.
        /// </summary>
        public override void DetachFromPowerUp(PowerUpEntity entity)
        {
            MolotovData data;
            if (entityData.TryGetValue(entity.Id, out data))
            {
                Pool<MolotovData>.Insert(data);
            }
            entityData.Remove(entity.Id);

            base.DetachFromPowerUp(entity);
        }

        public override void Update(PowerUpEntity entity)
        {
            // The indexer throws for an entity that was never attached.
            MolotovData data = entityData[entity.Id];

            if (entity.Stage.Timer.TimeSince(data.lastDamaged) >= GameGlobals.PowerUp_MolotovDamageInterval)
            {
                // Advancing by one interval, rather than jumping to the current time, keeps ticks
                // on a fixed schedule. With a 500 interval and lastDamaged at 1000, an update at
                // 2100 ticks and sets 1500, so the next update ticks again to catch up.
                data.lastDamaged += GameGlobals.PowerUp_MolotovDamageInterval;
                List<Entity> near = entity.Stage.EntityHash.GetNearEntities(entity, GameGlobals.PowerUp_MolotovRadius);
                foreach (Enemy enemy in near)
                {
                    enemy.Damage(GameGlobals.PowerUp_MolotovDamage(ShopManager.Instance.PrimarySkillLevel));
                }
            }

            // The expiry check comes after the damage check, so a final tick can land in the same
            // update as removal. Duration is re-read from the current skill level on every update.
            if (entity.Stage.Timer.TimeSince(data.startTime) >= GameGlobals.PowerUp_MolotovDuration(ShopManager.Instance.PrimarySkillLevel))
            {
                entity.Stage.RemovePowerUpEntity(entity);
            }
        }
    }
}
