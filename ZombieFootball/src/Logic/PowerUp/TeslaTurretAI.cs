/*
 * Runs each placed tesla turret: it damages enemies in a fixed range on a steady interval and
 * removes itself after a fixed duration. Per-entity timing lives in pooled records keyed by entity
 * id. A record is filled on attach, read on each update and returned on detach, so updates must
 * only happen while the entity is attached.
 */
using System.Collections.Generic;
using ZombieFootball.Logic.PowerUp;
using ZombieFootball.Logic.Mode.Arcade;
using Quasar.GameUtils.Logic;

namespace ZombieFootball.Logic.PowerUp
{
	class TeslaTurretAI : PowerUpAI
	{
        /// <summary>
        /// Placement time and the scheduled time of the last shot for one turret.
        /// </summary>
        private class TurretData
        {
            public long startTime;
            public long lastFired;

            /// <summary>
            /// Sets both fields, so a pooled instance never keeps old times.
            /// </summary>
            public void Initialize(long startTime)
            {
                this.startTime = startTime;
                this.lastFired = startTime;
            }
        }

        Dictionary<int, TurretData> entityData = new Dictionary<int, TurretData>(10);

        public TeslaTurretAI()
            : base()
        { 
        }

        public override void AttachToPowerUp(PowerUpEntity entity, object parameters)
        {
            TurretData data = Pool<TurretData>.Fetch();
            data.Initialize(entity.Stage.Timer.TotalTime);

            entityData.Add(entity.Id, data);

            base.AttachToPowerUp(entity, parameters);
        }

        /// <summary>
        /// Safe for ids with no record; only a found record is put back in the pool.
        /// </summary>
        public override void DetachFromPowerUp(PowerUpEntity entity)
        {
            TurretData data;
            if (entityData.TryGetValue(entity.Id, out data))
            {
                Pool<TurretData>.Insert(data);
            }
            entityData.Remove(entity.Id);

            base.DetachFromPowerUp(entity);
        }

        public override void Update(PowerUpEntity entity)
        {
            TurretData data = entityData[entity.Id];

            if (entity.Stage.Timer.TimeSince(data.lastFired) >= GameGlobals.PowerUp_TeslaTurretShotInterval)
            {
                // Adding one interval keeps shots aligned to placement time. If several intervals
                // elapse between updates, later updates fire again to catch up, one shot per
                // update.
                data.lastFired += GameGlobals.PowerUp_TeslaTurretShotInterval;
                List<Entity> near = entity.Stage.EntityHash.GetNearEntities(entity, GameGlobals.PowerUp_TeslaTurretRange);
                foreach (Enemy enemy in near)
                {
                    // Damage scales with the primary skill level, read for each enemy hit.
                    enemy.Damage(GameGlobals.PowerUp_TeslaTurretDamage(ShopManager.Instance.PrimarySkillLevel));
                }
            }

            // Unlike range and interval, the duration is a constant. It is checked after firing,
            // so a last shot can happen in the expiring update.
            if (entity.Stage.Timer.TimeSince(data.startTime) >= GameGlobals.PowerUp_TeslaTurretDuration)
            {
                entity.Stage.RemovePowerUpEntity(entity);
            }
        }
	}
}
