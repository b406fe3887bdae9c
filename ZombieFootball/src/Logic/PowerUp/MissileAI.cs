using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic;
using Quasar.Global;

namespace ZombieFootball.Logic.PowerUp
{
    /// <summary>
    /// Homing missile. At launch missile number n picks the n-th nearest living enemy within
    /// range (wrapping round when there are fewer enemies than missiles), then steers toward it
    /// every update. When it reaches the target it damages it once and removes itself; it also
    /// removes itself when its lifespan runs out. A missile whose target dies turns to the nearest
    /// living enemy; with none it keeps flying straight.
    /// </summary>
    class MissileAI : PowerUpAI
    {
        private class MissileData
        {
            public int missileId;
            public Enemy target;
            public int targetId;
            public Vector2 direction;
            public long startTime;
            public bool hit;

            public void Initialize(int missileId, Vector2 direction, long startTime)
            {
                this.missileId = missileId;
                this.target = null;
                this.targetId = -1;
                this.direction = direction;
                this.startTime = startTime;
                this.hit = false;
            }

            public void SetTarget(Enemy enemy)
            {
                target = enemy;
                targetId = enemy != null ? enemy.Id : -1;
            }

            /// <summary>
            /// Enemies are pooled, so the target must still be the same enemy (same id) and alive.
            /// </summary>
            public bool HasLiveTarget
            {
                get { return target != null && target.Id == targetId && target.IsAlive; }
            }
        }

        private Dictionary<int, MissileData> entityData = new Dictionary<int, MissileData>(10);

        private List<Enemy> candidates = new List<Enemy>(20);

        public MissileAI()
            : base()
        {
        }

        public override void AttachToPowerUp(PowerUpEntity entity, object parameters)
        {
            // The caller reuses one MissileInitData for every missile, so the id is copied now.
            MissileInitData init = parameters as MissileInitData;
            int missileId = init != null ? init.missileId : 0;

            MissileData data = Pool<MissileData>.Fetch();
            data.Initialize(missileId, GameMath.VectorFromAngle(GameMath.RandomAngle()), entity.Stage.Timer.TotalTime);
            data.SetTarget(PickTarget(entity, missileId));

            entityData.Add(entity.Id, data);

            base.AttachToPowerUp(entity, parameters);
        }

        /// <summary>
        /// The missileId-th nearest living enemy within PowerUp_MissileRange, or null if there is
        /// none.
        /// </summary>
        private Enemy PickTarget(PowerUpEntity entity, int missileId)
        {
            candidates.Clear();
            List<Entity> near = entity.Stage.EntityHash.GetNearEntities(entity, GameGlobals.PowerUp_MissileRange, true);
            foreach (Enemy enemy in near)
            {
                if (enemy.IsAlive)
                    candidates.Add(enemy);
            }

            if (candidates.Count == 0)
                return null;

            return candidates[missileId % candidates.Count];
        }

        public override void DetachFromPowerUp(PowerUpEntity entity)
        {
            MissileData data;
            if (entityData.TryGetValue(entity.Id, out data))
            {
                data.target = null;
                Pool<MissileData>.Insert(data);
            }

            entity.Body.LinearVelocity = Vector2.Zero;
            entityData.Remove(entity.Id);

            base.DetachFromPowerUp(entity);
        }

        public override void Update(PowerUpEntity entity)
        {
            MissileData data = entityData[entity.Id];

            if (data.hit)
                return;

            if (entity.Stage.Timer.TimeSince(data.startTime) > GameGlobals.PowerUp_MissileLifespan)
            {
                entity.Body.LinearVelocity = Vector2.Zero;
                entity.Stage.RemovePowerUpEntity(entity);
                return;
            }

            if (!data.HasLiveTarget)
            {
                data.SetTarget(entity.Stage.GetNearestEnemy(entity));
            }

            if (data.target != null)
            {
                Vector2 toTarget = data.target.Position - entity.Position;

                // Reached when the two bodies touch.
                if (toTarget.Length() <= entity.Radius + data.target.Radius)
                {
                    data.target.Damage(GameGlobals.PowerUp_MissileDamage);
                    data.hit = true;
                    entity.Body.LinearVelocity = Vector2.Zero;
                    entity.Stage.RemovePowerUpEntity(entity);
                    return;
                }

                toTarget.Normalize();
                data.direction = toTarget;
            }

            entity.Body.LinearVelocity = data.direction * GameGlobals.PowerUp_MissileSpeed;
        }
    }
}
