using System;
using ZombieFootball.Logic.Mode.Arcade;

namespace ZombieFootball.Logic
{
    /// <summary>
    /// The player's health and the values the shop upgrades change, taken from GameGlobals and the
    /// ShopManager levels when the player is created (once per stage).
    /// </summary>
    class PlayerAttributes
    {
        private int health;
        private int maxHealth;
        private float dashSpeed;
        private long dashDuration;
        private long dashTiredDuration;
        private int maxThrowCombo;
        private int maxCharge;
        private float chargeProtection;
        private float dashProtection;
        private float protection;

        public PlayerAttributes()
        {
            ShopManager shop = ShopManager.Instance;

            maxHealth = (int)(GameGlobals.PlayerHealth * shop.MaxHealthFactor);
            health = maxHealth;
            dashSpeed = GameGlobals.PlayerDashSpeed * shop.DashSpeedFactor;
            dashDuration = (long)(GameGlobals.PlayerDashDuration * shop.DashDurationFactor);
            dashTiredDuration = (long)(GameGlobals.PlayerDashTiredDuration * shop.DashTiredDurationFactor);
            maxThrowCombo = shop.MaxThrowCombo;
            maxCharge = shop.MaxCharge;
            chargeProtection = shop.ChargedAttackProtectionFactor;
            dashProtection = shop.DashProtectionFactor;
            protection = shop.ProtectionFactor;
        }

        public int Health { get { return health; } }

        public int MaxHealth { get { return maxHealth; } }

        public float Speed { get { return GameGlobals.PlayerSpeed; } }

        public float DashSpeed { get { return dashSpeed; } }

        public float DashTiredSpeed { get { return GameGlobals.PlayerDashTiredSpeed; } }

        /// <summary>
        /// Milliseconds, like the stage timer.
        /// </summary>
        public long DashDuration { get { return dashDuration; } }

        public long DashTiredDuration { get { return dashTiredDuration; } }

        public int MaxThrowCombo { get { return maxThrowCombo; } }

        public int MaxCharge { get { return maxCharge; } }

        /// <summary>
        /// Damage multipliers: while charging, while dashing, and always.
        /// </summary>
        public float ChargeProtection { get { return chargeProtection; } }

        public float DashProtection { get { return dashProtection; } }

        public float Protection { get { return protection; } }

        /// <summary>
        /// Adds the amount (negative for damage), keeping health within 0..MaxHealth.
        /// </summary>
        public void IncHealth(int amount)
        {
            health = Math.Min(maxHealth, Math.Max(0, health + amount));
        }
    }
}
