using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic;
using ZombieFootball.Logic.Mode.Arcade;

namespace ZombieFootball.Logic.PowerUp
{
    /// <summary>
    /// Time bomb power-up: once the activation time has passed it damages every enemy within the
    /// explosion radius and removes itself. Radius and damage grow with the primary skill level;
    /// the scene plays the explosion when the bomb is removed.
    /// </summary>
    class TimeBombAI : PowerUpAI
    {
        private class BombData
        {
            public long startTime;

            public void Initialize(long startTime)
            {
                this.startTime = startTime;
            }
        }

        private Dictionary<int, BombData> entityData = new Dictionary<int, BombData>(10);

        public TimeBombAI()
            : base()
        {
        }

        public override void AttachToPowerUp(PowerUpEntity entity, object parameters)
        {
            BombData data = Pool<BombData>.Fetch();
            data.Initialize(entity.Stage.Timer.TotalTime);

            entityData.Add(entity.Id, data);

            base.AttachToPowerUp(entity, parameters);
        }

        public override void DetachFromPowerUp(PowerUpEntity entity)
        {
            BombData data;
            if (entityData.TryGetValue(entity.Id, out data))
            {
                Pool<BombData>.Insert(data);
            }

            entity.Body.LinearVelocity = Vector2.Zero;
            entityData.Remove(entity.Id);

            base.DetachFromPowerUp(entity);
        }

        public override void Update(PowerUpEntity entity)
        {
            BombData data = entityData[entity.Id];

            if (entity.Stage.Timer.TimeSince(data.startTime) > GameGlobals.PowerUp_TimeBombActivationTime)
            {
                int level = ShopManager.Instance.PrimarySkillLevel;
                int damage = GameGlobals.PowerUp_TimeBombDamage(level);

                // Enemy.Damage ignores enemies that are already dead.
                List<Entity> near = entity.Stage.EntityHash.GetNearEntities(entity, GameGlobals.PowerUp_TimeBombExplosionRadius(level));
                foreach (Enemy enemy in near)
                {
                    enemy.Damage(damage);
                }

                // Removal happens at the start of the next stage update, so Update does not run
                // again for this bomb.
                entity.Stage.RemovePowerUpEntity(entity);
            }
        }
    }
}
