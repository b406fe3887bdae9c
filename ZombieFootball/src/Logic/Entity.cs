/*
 * The base game object, wrapping a Farseer body. The constructor builds a kinematic body that
 * ignores gravity, with a sensor rectangle fixture whose UserData points back to the entity, so
 * collision callbacks can recover the owner. Position, speed and enabled state read straight
 * through to the body, while orientation is stored separately. Update clamps the body into the
 * arena unless a subclass clears keepInsideArena.
 */
using System;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Quasar.Global;

namespace ZombieFootball.Logic
{
    class Entity : IDisposable
    {
        private float radius;

        protected Body entityBody;
        protected Fixture entityFixture;
        Stage stage;
        protected Vector2 orientation;   

        protected bool keepInsideArena = true;

        public Entity(Stage stage, float radius)
        {
            this.stage = stage;
            this.radius = radius;

            // This virtual call runs a subclass override before that subclass's constructor body
            // has run. The override can therefore rely only on base state and its arguments.
            InitPhysics(stage.World, radius);
        }

        public float Radius { get { return this.radius; } }

        protected virtual void InitPhysics(World world, float radius)
        {
            entityBody = BodyFactory.CreateBody(world, Vector2.Zero);
            entityBody.IgnoreGravity = true;
            entityBody.BodyType = BodyType.Kinematic;

            // Width and height are both set to radius. As a sensor, the fixture reports contacts
            // without producing a collision response.
            entityFixture = FixtureFactory.CreateRectangle(radius, radius, 1.0f, Vector2.Zero, entityBody);
            entityFixture.UserData = this;
            entityFixture.IsSensor = true;
        }

        public Body Body { get { return this.entityBody; } }

        public Fixture Fixture { get { return this.entityFixture; } }
        
        public bool Enabled
        {
            get { return entityBody.Enabled; }
            set
            {
                SetEnabled(value);
            }
        }

        public Stage Stage { get { return stage; } }

        public Vector2 Speed { get { return this.entityBody.LinearVelocity; } }

        public bool Moving { get { return !GameMath.ZeroLength(entityBody.LinearVelocity); } }

        public Vector2 Orientation { get { return this.orientation; } }
        public Vector2 Position { get { return this.entityBody.Position; } }

        public void SetPosition(Vector2 position)
        {
            entityBody.Position = position;
        }

        public void SetOrientation(Vector2 orientation)
        {
            this.orientation = orientation;
        }

        protected virtual void SetEnabled(bool value)
        {
            // Returns early when the state is unchanged, so overrides see only real transitions.
            if (Enabled == value)
                return;

            entityBody.Enabled = value;
        }

        public Vector3 WorldPosition { get { return stage.WorldPosition(Position); } }

        public virtual void Dispose()
        {
            
        }

        public virtual void Update()
        {
            if (keepInsideArena == true)
                Body.Position = Vector2.Clamp(Body.Position, -0.5f * GameGlobals.ArenaSize, GameGlobals.ArenaSize * 0.5f);
        }
    }
}
