/*
 * Runs each placed proximity mine. Once its arming delay has passed, it explodes if any living
 * enemy is inside its activation radius. The explosion damages every enemy inside a separate
 * explosion radius and then removes the mine. A mine never expires on its own. Pooled start-time
 * records are keyed by entity id, filled on attach, read on update and returned on detach.
 */
using System.Collections.Generic;
using ZombieFootball.Logic.PowerUp;
using ZombieFootball.Logic.Mode.Arcade;
using Quasar.GameUtils.Logic;

namespace ZombieFootball.Logic.PowerUp
{
    class ProximityMineAI : PowerUpAI
    {
        private class MineData
        {
            public long startTime;

            /// <summary>
            /// Overwrites the start time, which is the only field, so a reused pooled record starts
            /// clean.
            /// </summary>
            public void Initialize(long startTime)
            {
                this.startTime = startTime;
            }
        }
        /// <summary>
        /// Entity id to record; attaching the same id twice without a detach makes Add throw.
        /// </summary>
        Dictionary<int, MineData> entityData = new Dictionary<int, MineData>(10);

        public ProximityMineAI()
            : base()
        { 
        }

        public override void AttachToPowerUp(PowerUpEntity entity, object parameters)
        {
            MineData data = Pool<MineData>.Fetch();
            data.Initialize(entity.Stage.Timer.TotalTime);

            entityData.Add(entity.Id, data);

            base.AttachToPowerUp(entity, parameters);
        }

        /// <summary>
        /// The record returns to the pool only when one exists; Remove on an unknown id does
        /// nothing.
        /// </summary>
        public override void DetachFromPowerUp(PowerUpEntity entity)
        {
            MineData data;
            if (entityData.TryGetValue(entity.Id, out data))
            {
                Pool<MineData>.Insert(data);
            }
            entityData.Remove(entity.Id);

            base.DetachFromPowerUp(entity);
        }

        public override void Update(PowerUpEntity entity)
        {
            MineData data = entityData[entity.Id];

            // The comparison is strict, so the mine is not yet armed when the elapsed time equals
            // the delay exactly.
            if (entity.Stage.Timer.TimeSince(data.startTime) > GameGlobals.PowerUp_ProximityMineDelay)
            {
                List<Entity> near = entity.Stage.EntityHash.GetNearEntities(entity, GameGlobals.PowerUp_ProximityMineActivationRadius(ShopManager.Instance.PrimarySkillLevel));
                // Only living enemies count toward triggering. Dead ones inside the activation
                // radius leave the mine waiting.
                int counter = 0;
                foreach (Enemy enemy in near)
                {
                    if (enemy.IsAlive)
                    {
                        counter++;
                    }
                }

                if (counter > 0)
                {
                    // A second query uses the explosion radius, which may differ from the
                    // activation radius. This list is not filtered by IsAlive.
                    near = entity.Stage.EntityHash.GetNearEntities(entity, GameGlobals.PowerUp_ProximityMineExplosionRadius(ShopManager.Instance.PrimarySkillLevel));
                    // Damage is worked out once from the skill level and applied to every enemy
                    // hit.
                    int damage = GameGlobals.PowerUp_ProximityMineDamage(ShopManager.Instance.PrimarySkillLevel);
                    foreach (Enemy enemy in near)
                    {
                        enemy.Damage(damage);
                    }
                    entity.Stage.RemovePowerUpEntity(entity);
                }
            }
        }
    }
}
