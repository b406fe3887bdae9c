/*
 * Runs the ice shield power-up. Each attached entity gets a pooled ShieldData record, keyed by its
 * Id, that holds its start time and last freeze tick. Every update moves the entity onto the
 * player, calls Freeze on nearby entities at a fixed interval, and removes the entity once its
 * lifetime, read from the secondary skill level, has passed. DetachFromPowerUp returns the record
 * to the pool, so an entity must be attached before it is updated.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic;
using Quasar.Global;
using ZombieFootball.Logic.Mode.Arcade;

namespace ZombieFootball.Logic.PowerUp
{
    class IceShieldAI : PowerUpAI
    {
        /// <summary>
        /// Per-entity timing. Both fields start at the attach time, so the first freeze comes one
        /// interval after attaching.
        /// </summary>
        class ShieldData
        {
            public long startTime;
            public long lastDamaged;

            public void Initialize(long startTime)
            {
                this.startTime = startTime;
                this.lastDamaged = startTime;
            }
        }

        /// <summary>
        /// Maps an entity Id to its ShieldData; records come from and return to
        /// Pool&lt;ShieldData&gt;.
        /// </summary>
        Dictionary<Int32, ShieldData> entityData = new Dictionary<Int32, ShieldData>(10);

        public IceShieldAI()
        {
        }

        public override void AttachToPowerUp(PowerUpEntity entity, Object parameters)
        {
            ShieldData data = Pool<ShieldData>.Fetch();

            data.Initialize(entity.Stage.Timer.TotalTime);

            // Dictionary.Add throws if the same Id is attached twice without a detach in between.
            this.entityData.Add(entity.Id, data);

             base.AttachToPowerUp(entity, parameters);
        }

        public override void DetachFromPowerUp(PowerUpEntity entity)
        {
            ShieldData data;
            if (this.entityData.TryGetValue(entity.Id, out data))
                Pool<ShieldData>.Insert(data);

            this.entityData.Remove(entity.Id);

            base.DetachFromPowerUp(entity);
        }

        public override void Update(PowerUpEntity entity)
        {
            // The indexer throws for an entity that was never attached or has already been
            // detached.
            ShieldData data = this.entityData[entity.Id];

            // Update position.
            entity.SetPosition(entity.Stage.Player.Position);
            
            // Damage Near enemies.
            if (entity.Stage.Timer.TimeSince(data.lastDamaged) >= GameGlobals.PowerUp_IceShieldDamageInterval)
            {
                // Advancing by the interval rather than setting the value to now keeps ticks on a
                // fixed 200 cadence. After a long frame, the missed ticks fire on later updates.
                data.lastDamaged += GameGlobals.PowerUp_IceShieldDamageInterval;
                
                List<Entity> entities = entity.Stage.EntityHash.GetNearEntities(entity, GameGlobals.PowerUp_IceShieldRadius);
                
                foreach (Enemy enemy in entities)
                {
                    // Freeze is called again on every tick while an entity stays within 3.25 of
                    // the shield.
                    enemy.Freeze();
                }

            }

            // Remove Entity.
            if (entity.Stage.Timer.TimeSince(data.startTime) >= GameGlobals.PowerUp_IceShieldDuration(ShopManager.Instance.SecondarySkillLevel))
                entity.Stage.RemovePowerUpEntity(entity);
        }
    }
}
