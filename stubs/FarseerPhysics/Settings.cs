// Replacement for the Farseer physics library: only the members Zombie Football calls.
namespace FarseerPhysics
{
    /// <summary>
    /// Global solver settings. The game sets both to 2 (Stage.cs); this replacement has no
    /// iterative solver, so the values are only stored.
    /// </summary>
    public static class Settings
    {
        public static int PositionIterations = 2;
        public static int VelocityIterations = 2;
    }
}
