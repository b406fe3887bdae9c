/*
 * Heals the player at fixed intervals from a power-up that follows them. AttachToPowerUp fetches
 * pooled timing data keyed by entity Id, Update reads it each tick to heal and to expire the
 * entity, and DetachFromPowerUp returns it to the pool. Attach must come before Update, because
 * Update indexes the dictionary directly and throws for an unknown Id.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic;
using ZombieFootball.Logic.Mode.Arcade;

namespace ZombieFootball.Logic.PowerUp
{
    class HealthRegenAI : PowerUpAI
    {
        private Dictionary<int, RegenData> entityData = new Dictionary<int, RegenData>(10);

        public HealthRegenAI()
        {
        }

        public override void AttachToPowerUp(PowerUpEntity entity, object parameters)
        {
            RegenData rd = Pool<RegenData>.Fetch();

            // Both times are reset here because a pooled object can still hold times from an
            // earlier use.
            rd.Initialize(entity.Stage.Timer.TotalTime);

            // Add throws if the same entity Id is attached twice without a detach in between.
            entityData.Add(entity.Id, rd);
            base.AttachToPowerUp(entity, parameters);
        }

        public override void DetachFromPowerUp(PowerUpEntity entity)
        {
            RegenData rd;
            if (entityData.TryGetValue(entity.Id, out rd))
            {
                Pool<RegenData>.Insert(rd);
            }

            entityData.Remove(entity.Id);
            base.DetachFromPowerUp(entity);
        }

        public override void Update(PowerUpEntity entity)
        {
            RegenData rd = entityData[entity.Id];

            // Stays on the player for its whole lifetime.
            entity.SetPosition(entity.Stage.Player.Position);

            // Steps by 250 per tick, catching up one tick per update after a stall. That gives up
            // to 40 heals across the 10000-unit lifetime.
            if (entity.Stage.Timer.TimeSince(rd.lastFired) >= GameGlobals.PowerUp_HealthRegenShotInterval)
            {
                rd.lastFired += GameGlobals.PowerUp_HealthRegenShotInterval;

                // The skill level is read at every heal, so an upgrade mid-lifetime changes the
                // later heals.
                entity.Stage.Player.AddHealth(GameGlobals.PowerUp_HealthRegenShotAmount(ShopManager.Instance.SecondarySkillLevel));
            }

            if (entity.Stage.Timer.TimeSince(rd.startTime) >= GameGlobals.PowerUp_HealthRegenLifespan)
            {
                entity.Stage.RemovePowerUpEntity(entity);
            }
        }

        private class RegenData
        {
            public long startTime;
            public long lastFired;

            public void Initialize(long startTime)
            {
                this.startTime = startTime;
                // Starting at startTime delays the first heal by one full interval.
                this.lastFired = startTime;
            }
        }
    }
}
