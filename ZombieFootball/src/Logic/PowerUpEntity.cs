using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZombieFootball.Logic
{
    /// <summary>
    /// An object that belongs to the PowerUpManager and represents
    /// a powerup in the game.
    /// </summary>
    class PowerUpEntity : ReusableEntity
    {
        public enum EntityType
        {
            Missile,
            Molotov,
            TimeBomb,
            ProximityMine,
            Turret,
            TurretShot,
            TeslaTurret,
            FakePlayer,
            FakeBomb,
            HealthRegen,
            IceShield,
            Count
        }

        EntityType powerUpType;
        /// <summary>
        /// Null until Init runs, and again after Release; Update or Release before Init would
        /// throw.
        /// </summary>
        PowerUpAI powerUpAI = null;
        int id;

        /// <summary>
        /// Gets the type of the powerup.
        /// </summary>
        public EntityType PowerUpType
        {
            get
            {
                return powerUpType;
            }
        }

        /// <summary>
        /// Gets the id of the powerup.
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Construct a new PowerUpEntity.
        /// </summary>
        /// <param name="stage">The stage the PowerUpEntity will be placed in.</param>
        public PowerUpEntity(Stage stage)
            : base(stage, GameGlobals.PowerUpEntityRadius)
        {
            // Powerup objects may move outside the arena bounds.
            keepInsideArena = false;
        }

        /// <summary>
        /// Init the PowerUpEntity with the specified position id and attributes.
        /// </summary>
        /// <param name="position">The position to start at.</param>
        /// <param name="id">The id ofthis powerup.</param>
        /// <param name="type">The type of this powerup.</param>
        /// <param name="parameters">The parameters that are specific for this powerup type.</param>
        public void Init(Vector2 position, int id, EntityType type, object parameters)
        {
            this.id = id;
            // The type is set before base.Init, and the AI is picked from this type.
            this.powerUpType = type;

            base.Init(position);

            powerUpAI = PowerUpAI.GetPowerUpAI(type);

            // The parameters are passed on unchanged to the powerup's AI, which interprets them
            // for this type.
            powerUpAI.AttachToPowerUp(this, parameters);
        }

        public override void Release()
        {
            // Detaching happens before base.Release so the AI can still read the entity's state.
            powerUpAI.DetachFromPowerUp(this);
            powerUpAI = null;
            
            base.Release();
        }

        public override void Update()
        {
            // The AI runs first so that its changes are applied within this same frame's base
            // update.
            powerUpAI.Update(this);

            base.Update();
        }
    }
}
