/*
 * An enemy projectile drawn from a pool. Init fires it from the source toward a target, either
 * straight at it or at an intercept point. Update sets its velocity each step and reports when it
 * should be removed. The Farseer collision callback applies the attack's damage to any Player it
 * touches and raises OnHit. Release drops the attack, the source and all OnHit subscribers, so a
 * reused bullet keeps nothing from its previous shot.
 */
using System;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Quasar.Items;
using ZombieFootball.Logic.Waves;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Global;

namespace ZombieFootball.Logic
{
    class EnemyBullet : ReusableEntity
    {
        public delegate void BulletHitHandler(EnemyBullet bullet, Player player);
        public event BulletHitHandler OnHit;
        
        int id;
        Enemy source;

        Vector2 direction;
        Vector2 startPosition;

        EnemyAttackAttributes attack;

        public EnemyBullet(Stage stage) : base(stage, GameGlobals.EnemyBulletRadius)
        {
            // Turns off the base arena clamp, because Update removes the bullet itself when it
            // leaves the arena or its range.
            this.keepInsideArena = false;
        }

        protected override void InitPhysics(World world, float radius)
        {
            base.InitPhysics(world, radius);
            this.Fixture.OnCollision += OnCollision;

            // Marks the body for Farseer's continuous collision handling of fast-moving bodies.
            Body.IsBullet = true;
        }

        bool OnCollision(Fixture f1, Fixture f2, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            // Entity puts itself in fixture UserData, so a Player is found by casting. Returning
            // false for any other fixture makes Farseer ignore that contact.
            Player p = f2.UserData as Player;
            if (p != null)
            {
                p.Damage(source, attack, attack.Damage);

                if (OnHit != null)
                    OnHit(this, p);

                return true;
            }

            return false;
        }

        public int Id { get { return this.id; } }

        public Enemy Source { get { return this.source; } }

        public EnemyAttackAttributes Attack { get { return this.attack; } }

        public void Init(int id, Enemy source, Entity target, EnemyAttackAttributes attack)
        {
            Init(source.Position);

            this.startPosition = source.Position;

            // With PredictiveAim, the bullet aims where a target moving at its current velocity
            // will meet a bullet of BulletSpeed. Otherwise it aims at the target's current
            // position.
            if (attack.PredictiveAim)
            {
                direction = GameMath.Intercept(target.Position, target.Speed, source.Position, attack.BulletSpeed);
            }
            else
            {
                direction = target.Position - source.Position;
            }

            // If the source and target positions coincide, the direction is left at zero. The
            // bullet then gets zero velocity.
            if (direction.LengthSquared() > 0)
                direction.Normalize();

            this.id = id;
            this.source = source;
            this.attack = attack;
        }
        
        public override void Release()
        {
            attack = null;
            source = null;
            OnHit = null;

            base.Release();
        }

        // Returns true if needs to be removed
        public bool Update()
        {
            float dist = Vector2.Distance(this.Position, startPosition);
            // Range is the straight-line distance from startPosition. With a range of 5, the first
            // update after the bullet is more than 5 units from its start returns true.
            if (dist > attack.Range)
                return true;

            Body.LinearVelocity = direction * attack.BulletSpeed;

            if (!GameMath.InsideBox(Vector2.Zero, GameGlobals.ArenaSize, Body.Position))
                return true;

            base.Update();

            return false;
        }
    }
}
