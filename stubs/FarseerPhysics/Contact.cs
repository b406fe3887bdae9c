// Replacement for the Farseer physics library: only the members Zombie Football calls.
namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>
    /// The contact passed to OnCollision handlers. The game only receives it and never reads it,
    /// so it carries nothing.
    /// </summary>
    public sealed class Contact
    {
        internal Contact()
        {
        }
    }
}
