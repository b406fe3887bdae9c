/*
 * Drives turret power-ups. Each attached entity gets a pooled TurretData keyed by its Id. Every
 * Update fires a shot through the stage at a fixed interval until the level-dependent duration
 * expires, then asks the stage to remove the turret.
 */
using System.Collections.Generic;
using Quasar.GameUtils.Logic;
using ZombieFootball.Logic.Mode.Arcade;

namespace ZombieFootball.Logic.PowerUp
{
    class TurretAI : PowerUpAI
    {
        private Dictionary<int, TurretData> entityData = new Dictionary<int, TurretData>(10);

        public TurretAI()
        {
        }

        public override void AttachToPowerUp(PowerUpEntity entity, object parameters)
        {
            TurretData td = Pool<TurretData>.Fetch();

            td.Initialize(entity.Stage.Timer.TotalTime);

            // Dictionary.Add throws if the same entity Id is attached twice without a detach in
            // between.
            entityData.Add(entity.Id, td);
            base.AttachToPowerUp(entity, parameters);
        }

        public override void DetachFromPowerUp(PowerUpEntity entity)
        {
            TurretData td;
            if (entityData.TryGetValue(entity.Id, out td))
            {
                Pool<TurretData>.Insert(td);
            }

            entityData.Remove(entity.Id);
            base.DetachFromPowerUp(entity);
        }

        public override void Update(PowerUpEntity entity)
        {
            TurretData td = entityData[entity.Id];

            if (entity.Stage.Timer.TimeSince(td.lastFired) >= GameGlobals.PowerUp_TurretShotInterval)
            {
                // Advancing by the interval instead of setting it to now keeps a steady cadence:
                // with interval 500 and lastFired 0, an update at 620 fires and stores 500, so the
                // next shot comes at 1000, not 1120.
                td.lastFired += GameGlobals.PowerUp_TurretShotInterval;

                entity.Stage.PerformTurretShot(entity.Position);
            }

            if (entity.Stage.Timer.TimeSince(td.startTime) >= GameGlobals.PowerUp_TurretDuration(ShopManager.Instance.PrimarySkillLevel))
            {
                entity.Stage.RemovePowerUpEntity(entity);
            }
        }

        private class TurretData
        {
            public long startTime;
            public long lastFired;

            public void Initialize(long startTime)
            {
                this.startTime = startTime;
                // Starting lastFired at startTime makes the first shot come one interval after
                // attachment.
                this.lastFired = startTime;
            }
        }
    }
}
