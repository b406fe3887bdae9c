// Replacement for the Farseer physics library: only the members Zombie Football calls.
using System.Collections.Generic;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public enum BodyType
    {
        Static,
        Kinematic,
        Dynamic,
    }

    /// <summary>
    /// Raised on each of the two fixtures when they start to overlap. The fixture the handler is
    /// subscribed to comes first. The return value is ignored: fixtures never push each other.
    /// </summary>
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    /// <summary>
    /// A plain 2D world. Step moves every enabled body by its velocity and reports overlaps that
    /// begin. There is no collision response and no rotation.
    /// </summary>
    public class World
    {
        private readonly List<Body> bodies = new List<Body>();
        private readonly List<Fixture> fixtures = new List<Fixture>();

        // Added to the velocity of Dynamic bodies that do not ignore gravity, per second.
        private readonly Vector2 gravity;

        // Pairs of fixtures that overlapped at the end of the last step. A pair is stored with
        // its fixtures in creation order.
        private HashSet<(Fixture, Fixture)> touching = new HashSet<(Fixture, Fixture)>();

        public World(Vector2 gravity)
        {
            this.gravity = gravity;
        }

        internal void Add(Body body)
        {
            bodies.Add(body);
        }

        internal void Add(Fixture fixture)
        {
            fixtures.Add(fixture);
        }

        /// <summary>
        /// Moves every enabled body, whatever its BodyType, by LinearVelocity * dt. Then, for each
        /// pair of fixtures on enabled bodies that overlaps now but did not at the previous step,
        /// raises OnCollision on the first fixture and then on the second.
        /// </summary>
        public void Step(float dt)
        {
            foreach (Body body in bodies)
            {
                if (!body.Enabled)
                    continue;
                if (body.BodyType == BodyType.Dynamic && !body.IgnoreGravity)
                    body.LinearVelocity += gravity * dt;
                body.Position += body.LinearVelocity * dt;
            }

            List<Fixture> live = new List<Fixture>();
            foreach (Fixture f in fixtures)
            {
                if (f.Body.Enabled)
                    live.Add(f);
            }

            HashSet<(Fixture, Fixture)> now = new HashSet<(Fixture, Fixture)>();
            List<(Fixture, Fixture)> begun = new List<(Fixture, Fixture)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Fixture a = live[i], b = live[j];
                    if (a.Body == b.Body || !a.Overlaps(b))
                        continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)))
                        begun.Add((a, b));
                }
            }
            touching = now;

            // Handlers may disable bodies or create new ones; the lists above are not iterated
            // again, and a pair is skipped once either body has been disabled.
            foreach ((Fixture a, Fixture b) in begun)
            {
                if (!a.Body.Enabled || !b.Body.Enabled)
                    continue;
                Contact contact = new Contact();
                a.RaiseOnCollision(b, contact);
                if (a.Body.Enabled && b.Body.Enabled)
                    b.RaiseOnCollision(a, contact);
            }
        }

        /// <summary>The game calls this after each step. No forces exist here, so it does nothing.</summary>
        public void ClearForces()
        {
        }

        // A disabled body leaves all its contacts, so enabling it again over another fixture
        // counts as a new overlap.
        internal void ForgetContacts(Body body)
        {
            touching.RemoveWhere(p => p.Item1.Body == body || p.Item2.Body == body);
        }
    }

    public class Body
    {
        private readonly World world;
        private bool enabled = true;

        internal Body(World world, Vector2 position)
        {
            this.world = world;
            Position = position;
            world.Add(this);
        }

        /// <summary>Has no effect on movement: every enabled body moves by its velocity.</summary>
        public BodyType BodyType { get; set; } = BodyType.Static;

        public Vector2 Position { get; set; }

        public Vector2 LinearVelocity { get; set; }

        public bool IgnoreGravity { get; set; }

        /// <summary>Stored only; there is no continuous collision detection.</summary>
        public bool IsBullet { get; set; }

        /// <summary>A disabled body does not move and its fixtures report no collisions.</summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled && !value)
                    world.ForgetContacts(this);
                enabled = value;
            }
        }

        internal World World { get { return world; } }
    }

    /// <summary>An axis-aligned rectangle attached to a body.</summary>
    public class Fixture
    {
        private readonly Vector2 halfSize;
        private readonly Vector2 offset;

        internal Fixture(Body body, float width, float height, Vector2 offset)
        {
            Body = body;
            halfSize = new Vector2(width, height) * 0.5f;
            this.offset = offset;
            body.World.Add(this);
        }

        public Body Body { get; }

        public object UserData { get; set; }

        /// <summary>Stored only: every fixture reports overlaps and none pushes another.</summary>
        public bool IsSensor { get; set; }

        public event OnCollisionEventHandler OnCollision;

        internal bool Overlaps(Fixture other)
        {
            Vector2 d = (Body.Position + offset) - (other.Body.Position + other.offset);
            Vector2 reach = halfSize + other.halfSize;
            return System.Math.Abs(d.X) < reach.X && System.Math.Abs(d.Y) < reach.Y;
        }

        internal void RaiseOnCollision(Fixture other, Contact contact)
        {
            OnCollision?.Invoke(this, other, contact);
        }
    }
}
