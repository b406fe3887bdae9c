/*
 * Holds six enemy multipliers for speed, fire rate, life, damage, score and size, read from the
 * attributes of one XML element. The fields are private and are set only inside Parse, so the
 * properties just expose what Parse read.
 */
using System.Xml.Linq;
using Quasar.Global;

namespace ZombieFootball.Logic.Waves
{
    class EnemyModifier
    {
        public float SpeedFactor
        {
            get
            {
                return speedFactor;
            }
        }
        public float FireRateFactor
        {
            get
            {
                return fireRateFactor;
            }
        }
        public float LifeFactor
        {
            get
            {
                return lifeFactor;
            }
        }
        public float DamageFactor
        {
            get
            {
                return damageFactor;
            }
        }
        public float ScoreFactor
        {
            get
            {
                return scoreFactor;
            }
        }
        public float SizeFactor
        {
            get
            {
                return sizeFactor;
            }
        }

        private float speedFactor;
        private float fireRateFactor;
        private float lifeFactor;
        private float damageFactor;
        private float scoreFactor;
        private float sizeFactor;

        // Parsing
        public static EnemyModifier Parse(XElement xe)
        {
            // A directly constructed instance would leave every field at 0. The neutral values of
            // 1 come from the defaults passed below.
            EnemyModifier e = new EnemyModifier();

            // Attribute names are camelCase and differ from the property names. For example,
            // life="1.5" gives LifeFactor 1.5, and a missing fireRate attribute gives
            // FireRateFactor 1.
            e.speedFactor = XDocHelper.ParseFloatAttribute(xe, "speed", 1f);
            e.fireRateFactor = XDocHelper.ParseFloatAttribute(xe, "fireRate", 1f);
            e.lifeFactor = XDocHelper.ParseFloatAttribute(xe, "life", 1f);
            e.damageFactor = XDocHelper.ParseFloatAttribute(xe, "damage", 1f);
            e.scoreFactor = XDocHelper.ParseFloatAttribute(xe, "score", 1f);
            e.sizeFactor = XDocHelper.ParseFloatAttribute(xe, "size", 1f);
            
            return e;
        }
    }
}
