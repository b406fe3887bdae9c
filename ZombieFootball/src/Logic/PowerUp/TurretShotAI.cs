/*
 * Moves turret projectiles. On attach, a shot fixes its direction toward the nearest enemy, or a
 * random one, and hooks a Farseer collision handler. Update drives the body at constant speed
 * along that direction and removes the shot after its lifespan. The collision handler damages the
 * first living enemy hit and removes the shot. Per-shot state lives in pooled ShotData keyed by
 * entity Id, which the shared handler looks up.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic;
using Quasar.Global;
using ZombieFootball.Logic.Mode.Arcade;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;

namespace ZombieFootball.Logic.PowerUp
{
    class TurretShotAI : PowerUpAI
    {
        private Dictionary<int, ShotData> entityData = new Dictionary<int, ShotData>(10);

        public TurretShotAI()
        {
        }

        public override void AttachToPowerUp(PowerUpEntity entity, object parameters)
        {
            ShotData sd = Pool<ShotData>.Fetch();

            //choose closest enemy or go random if none
            Enemy nearest = entity.Stage.GetNearestEnemy(entity);
            Vector2 direction = Vector2.Zero;

            if (nearest != null)
            {
                direction = nearest.Position - entity.Position;

                if (!GameMath.ZeroLength(direction))
                    direction.Normalize();
            }

            // Covers both cases where no direction exists: no enemy was found, or the enemy sits
            // at the shot's own position so normalizing was skipped.
            if(GameMath.ZeroLength(direction))
                direction = GameMath.VectorFromAngle(GameMath.RandomAngle());
            
            sd.Initialize(direction, entity.Stage.Timer.TotalTime);

            entityData.Add(entity.Id, sd);
            // One handler method serves every shot, so it finds the shot through f1's UserData
            // rather than through a captured reference.
            entity.Fixture.OnCollision += OnCollision;
            base.AttachToPowerUp(entity, parameters);
        }

        private bool OnCollision(Fixture f1, Fixture f2, Contact contact)
        {
            PowerUpEntity ent = f1.UserData as PowerUpEntity;

            // In Farseer, returning false from OnCollision disables the contact, so contacts with
            // non-enemies, dead enemies or untracked shots produce no collision response.
            if (ent == null)
                return false;

            Enemy target = f2.UserData as Enemy;

            if (target != null)
            {
                if (!target.IsAlive)
                    return false;

                ShotData sd;

                if (this.entityData.TryGetValue(ent.Id, out sd))
                {
                    // The flag limits damage to once per shot if further contacts arrive before
                    // the removal takes effect.
                    if (!sd.damaged)
                    {
                        target.Damage(GameGlobals.PowerUp_TurretShotDamage(ShopManager.Instance.PrimarySkillLevel));
                        sd.damaged = true;
                        ent.Stage.RemovePowerUpEntity(ent);
                    }
                    // True keeps the contact for tracked shots, including ones that have already
                    // dealt their damage.
                    return true;
                }
            }
            return false;
        }

        public override void DetachFromPowerUp(PowerUpEntity entity)
        {
            ShotData sd;

            if (this.entityData.TryGetValue(entity.Id, out sd))
            {
                Pool<ShotData>.Insert(sd);
            }

            // Stops the body moving once the shot is detached.
            entity.Body.LinearVelocity = Vector2.Zero;

            entity.Fixture.OnCollision -= OnCollision;

            entityData.Remove(entity.Id);
            base.DetachFromPowerUp(entity);
        }

        public override void Update(PowerUpEntity entity)
        {
            ShotData sd = entityData[entity.Id];
            // Velocity is reassigned on every update, so any change a collision makes is
            // overwritten on the next one.
            entity.Body.LinearVelocity = sd.direction * GameGlobals.PowerUp_TurretShotSpeed;

            if (entity.Stage.Timer.TimeSince(sd.startTime) > GameGlobals.PowerUp_TurretShotLifespan)
            {
                entity.Stage.RemovePowerUpEntity(entity);
            }
        }

        private class ShotData
        {
            public Vector2 direction;
            public bool damaged;
            public long startTime;

            public void Initialize(Vector2 direction, long startTime)
            {
                this.direction = direction;
                this.damaged = false;
                this.startTime = startTime;
            }
        }
    }
}
