// Replacement for the Farseer physics library: only the members Zombie Football calls.
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        /// <summary>Creates an enabled, Static body at the given position and adds it to the world.</summary>
        public static Body CreateBody(World world, Vector2 position)
        {
            return new Body(world, position);
        }
    }

    public static class FixtureFactory
    {
        /// <summary>
        /// Attaches an axis-aligned rectangle, width by height, centred on body position + offset.
        /// Density has no effect here (nothing has mass).
        /// </summary>
        public static Fixture CreateRectangle(float width, float height, float density, Vector2 offset, Body body)
        {
            return new Fixture(body, width, height, offset);
        }
    }
}
