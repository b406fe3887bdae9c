/*
 * A pooled entity whose body starts disabled and marked released. Init places and enables it,
 * Release disables it, and Dispose releases it first if it is still in use.
 */
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Quasar.Items;

namespace ZombieFootball.Logic
{
    class ReusableEntity : Entity
    {
        bool released;

        public bool Released { get { return this.released; } }

        public ReusableEntity(Stage stage, float radius) : base(stage, radius)
        {
            released = true;
            // Sets Body.Enabled directly, so SetEnabled overrides are bypassed here and in Init
            // and Release.
            Body.Enabled = false;
        }

        protected void Init(Vector2 position)
        {
            SetPosition(position);
            Body.Enabled = true;

            released = false;
        }

        public virtual void Release()
        {
            Body.Enabled = false;
            released = true;
        }

        public override void Dispose()
        {
            if(!Released)
                Release();

            base.Dispose();
        }
    }
}
