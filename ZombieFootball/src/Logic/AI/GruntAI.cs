/*
 * Steers a grunt enemy on each update by adding a unit-length pull toward its goal to a separation
 * push away from nearby living enemies. Update first asks FlockLogic for the push and then picks
 * the goal. If the stage reports a nearest fake bomb, the grunt heads straight away from it;
 * otherwise it chases the nearest fake player or, failing that, the stage's player. The sum is
 * capped at length one and passed to both SetMovement and SetOrientation, so the grunt faces where
 * it moves. The attach and detach overrides only forward to the base class and keep no per-enemy
 * state.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Quasar.Global;

namespace ZombieFootball.Logic.AI
{
    class GruntAI : EnemyAI
    {
        public GruntAI()
        {
        }

        public override void AttachToEnemy(Enemy enemy)
        {
            base.AttachToEnemy(enemy); 
        }

        public override void DetachFromEnemy(Enemy enemy)
        {
            base.DetachFromEnemy(enemy);
        }

        public override void Update(Enemy enemy)
        {
            #region Flocking

            Vector2 flockDisplacement = this.FlockLogic(enemy);

            #endregion

            Vector2 toTarget = Vector2.Zero;

            var fakeBomb = enemy.Stage.GetNearestFakeBomb(enemy);
            if( fakeBomb != null )
            {
                // Enemy minus bomb points from the bomb to the grunt, so the grunt flees the bomb
                // rather than approaching it.
                toTarget = enemy.Position - fakeBomb.Position;
            }
            else
            {
                Entity target = enemy.Stage.GetNearestFakePlayer(enemy);
                if (target == null) target = enemy.Stage.Player;
                toTarget = target.Position - enemy.Position;
            }

            if (!GameMath.ZeroLength(toTarget))
                toTarget.Normalize();

            Vector2 desiredDisplacement = toTarget + flockDisplacement;
            // Only vectors longer than one are normalized. A goal of (1,0) with a push of (-0.5,0)
            // gives (0.5,0), so crowding slows the grunt instead of being scaled back to full
            // speed.
            if (desiredDisplacement.LengthSquared() > 1)
                desiredDisplacement.Normalize();

            enemy.SetMovement(desiredDisplacement);

            enemy.SetOrientation(desiredDisplacement);
        }
        
        private Vector2 FlockLogic(Enemy enemy)
        {
            List<Entity> near = enemy.Stage.EntityHash.GetNearEntities(enemy, GameGlobals.Grunt_FlockVisionDistance);

            if (near.Count > 0)
            {
                Vector2 flockAcceleration = Vector2.Zero;

                int enemyCount = 0;

                foreach (Entity ent in near)
                {
                    Enemy nearEnemy = ent as Enemy;
                    if (nearEnemy != null && nearEnemy.IsAlive)
                    {
                        Vector2 acceleration = ent.Position - enemy.Position;

                        float distance = acceleration.Length();
                        if (distance == 0)
                        {
                            // Neighbours at exactly the same position get a random direction, so
                            // the push still has a direction to act along.
                            acceleration = (2 * GameMath.RandomVector2() - Vector2.One);
                        }

                        acceleration.Normalize();

                        float flockDistance = GameGlobals.Grunt_FlockDistance;
                        // With the constants 0.75 and 1.2, only neighbours within 0.9 push back,
                        // weighted by 1 - d/1.2. At d = 0.6 the push is 0.5 and at d = 1.0 it is
                        // nothing, even though vision reaches 2.
                        if (distance <= GameGlobals.Grunt_FlockSeparationTolerance * flockDistance)
                        {
                            flockAcceleration -= acceleration * (1 - distance / flockDistance);
                        }

                        enemyCount++;
                    }
                }

                if (flockAcceleration.LengthSquared() > 1)
                    flockAcceleration.Normalize();

                return flockAcceleration;
            }
            else
            {
                return Vector2.Zero;
            }
        }
    }
}
