/*
 * Bundles five float multipliers for a wave (life, speed, fire rate, damage and score), which the
 * constructor sets together. Because this is a struct, a default value has every multiplier at
 * zero rather than one.
 */
using Microsoft.Xna.Framework;

namespace ZombieFootball.Logic.Waves
{
    struct WaveModifier
    {
        public float lifeMultiplier;
        public float speedMultiplier;
        public float fireRateMultiplier;

        public float damageMultiplier;

        public float scoreMultiplier;

        public WaveModifier(float lifeMultiplier, float speedMultiplier, float fireRateMultiplier, float damageMultiplier, float scoreMultiplier)
        {
            this.lifeMultiplier = lifeMultiplier;
            this.speedMultiplier = speedMultiplier;
            this.fireRateMultiplier = fireRateMultiplier;
            this.damageMultiplier = damageMultiplier;
            this.scoreMultiplier = scoreMultiplier;
        }
    }
}
