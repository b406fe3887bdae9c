/*
 * Central table of gameplay tuning values read by the game logic, among them GruntAI's flocking
 * values and IceShieldAI's timing. Fixed values are constants. Values that grow with a combo or
 * charge count are linear formulas with no clamping, and values tied to an upgrade or power-up
 * level are switch tables over levels 0 to 5. Each table falls back to a default for any other
 * level; most defaults equal the level-0 entry but several do not, so supporting a new level means
 * adding a case. Apart from the ArenaSize field, nothing here holds state.
 */
using System;
using Microsoft.Xna.Framework;

namespace ZombieFootball.Logic
{
    static class GameGlobals
    {
        /// <summary>
        /// This is a static field because a Vector2 cannot be a const, and any code may reassign
        /// it.
        /// </summary>
        public static Vector2 ArenaSize = new Vector2(20, 10);

        public const uint TRIAL_MAX_LEVEL = 5;

        public const float PlayerRadius = 0.5f;

        public const float EnemyRadius = 0.5f;

        public const int WaveEndScore = 10000;

        public const int WaveMaxTimeScore = 15000;

        /// <summary>
        /// At 300 per second, the 15000 maximum would fall to zero after 50 seconds.
        /// </summary>
        public const int WaveTimeScoreLostPerSecond = 300;

        public const int PlayerHealth = 1000;

        /// <summary>
        /// Ball speed rises by 3 per combo step: combo 0 gives 12 and combo 2 gives 18, with no
        /// upper bound applied here.
        /// </summary>
        public static float PlayerBallSpeed(int comboCount)
        {
            return 12 + 3 * comboCount;
        }
        /// <summary>
        /// Return speed stays at 4/3 of the outgoing speed for every combo; combo 2 gives 24
        /// against 18.
        /// </summary>
        public static float PlayerBallReturnSpeed(int comboCount)
        {
            return 16 + 4 * comboCount;
        }

        /// <summary>
        /// Damage rises by 125 per combo step, so combo 4 doubles the base: 500 + 500 = 1000.
        /// </summary>
        public static int PlayerBulletDamage(int comboCount)
        {
            return 500 + 125 * comboCount;
        }

        public const float EnemyBulletRadius = 0.35f;

        public const int EnemyDeathTime = 8000;

        public const float ItemDropRadius = 0.4f;

        public const float PowerUpEntityRadius = 0.4f;

        public const long ItemDropLifespan = 15000; // 15 seconds.

        public const int ItemMoneyAmount = 100;

        public const int ItemScoreAmount = 5000;

        public const float EnemyItemDropChance = 0.5f;

        public const int MaxItemDropCount = 6;

        public const int Wave_EnemyCount = 20;

        public const int EnemySpawnDistanceTryCount = 5;
        public const float EnemySpawnMinDistanceToPlayer = 2.5f;

        /// <summary>
        /// Radius grows by 0.25 per charge, so 3 charges give 1.75 + 0.75 = 2.5.
        /// </summary>
        public static float ChargedAttackRadius(int numCharges)
        {
            return 1.75f + 0.25f * numCharges;
                        
        }

        /// <summary>
        /// Each charge adds 750, so 2 charges give 250 + 1500 = 1750.
        /// </summary>
        public static int ChargedAttackDamage(int numCharges)
        {
            return 250 + 750 * numCharges;
        }

        public const int PlayerDamageSlowTime = 500;
        public const float PlayerDamageSlownessFactor = 0.75f;

        /// <summary>
        /// Steps down by 0.125 per level to 0.5 at level 4, then by only 0.1 to 0.4 at level 5. Any
        /// other level gives 1.
        /// </summary>
        public static float ProtectionFactor(int protectionLevel)
        {
            switch (protectionLevel)
            {
                case 0: return 1;
                case 1: return 0.875f;
                case 2: return 0.75f;
                case 3: return 0.625f;
                case 4: return 0.5f;
                case 5: return 0.4f;
                default: return 1;
            }
        }

        /// <summary>
        /// For levels 0 to 5 the cap is level + 2. Any other level returns 1, which is below even
        /// the level-0 value of 2.
        /// </summary>
        public static int MaxThrowCombo(int throwComboLevel)
        {
            switch (throwComboLevel)
            {
                case 0: return 2;
                case 1: return 3;
                case 2: return 4;
                case 3: return 5;
                case 4: return 6;
                case 5: return 7;
                default: return 1;
            }
        }

        /// <summary>
        /// π/4 radians, which is 45 degrees.
        /// </summary>
        public const float Aim_Angle = (float)(Math.PI / 4);

        public const int ThrowComboTime = 400;

        public const int ThrowFreezeTime = 500;

        /// <summary>
        /// Adds 0.1 per level, from 1.0 at level 0 to 1.5 at level 5.
        /// </summary>
        public static float DashSpeedFactor(int dashLevel)
        {
            switch (dashLevel)
            {
                case 0: return 1;
                case 1: return 1.1f;
                case 2: return 1.2f;
                case 3: return 1.3f;
                case 4: return 1.4f;
                case 5: return 1.5f;
                default: return 1;
            }
        }

        public const float PlayerDashSpeed = 6.5f;
        public const long PlayerDashDuration = 1250;
        public const long PlayerDashTiredDuration = 750;
        public const float PlayerDashTiredSpeed = 2.5f;

        /// <summary>
        /// Falls by 0.15 per level from 0.75 down to 0 at level 5. Other levels give 0.8, which is
        /// above the level-0 value.
        /// </summary>
        public static float DashProtectionFactor(int dashLevel)
        {
            switch (dashLevel)
            {
                case 0: return 0.75f;
                case 1: return 0.6f;
                case 2: return 0.45f;
                case 3: return 0.3f;
                case 4: return 0.15f;
                case 5: return 0;
                default: return 0.8f;
            }
        }

        /// <summary>
        /// Same table as DashDurationFactor: +0.05 per level up to 1.25 at level 5.
        /// </summary>
        public static float DashTiredDurationFactor(int dashLevel)
        {
            switch (dashLevel)
            {
                case 0: return 1f;
                case 1: return 1.05f;
                case 2: return 1.1f;
                case 3: return 1.15f;
                case 4: return 1.2f;
                case 5: return 1.25f;
                default: return 1;
            }
        }

        public static float DashDurationFactor(int dashLevel)
        {
            switch (dashLevel)
            {
                case 0: return 1f;
                case 1: return 1.05f;
                case 2: return 1.1f;
                case 3: return 1.15f;
                case 4: return 1.2f;
                case 5: return 1.25f;
                default: return 1;
            }
        }

        public const float PlayerSpeed = 3f;

        /// <summary>
        /// Adds 0.25 per level, reaching 2.25 at level 5.
        /// </summary>
        public static float MaxHealthFactor(int healthLevel)
        {
            switch (healthLevel)
            {
                case 0: return 1f;
                case 1: return 1.25f;
                case 2: return 1.5f;
                case 3: return 1.75f;
                case 4: return 2f;
                case 5: return 2.25f;
                default: return 1f;
            }
        }

        public const int ItemHealthAmount = 250;

        public const float FreezeSpeedFactor = 0.3f;

        public const float FreezeAttackIntervalFactor = 2f;

        public const int FreezeDuration = 5000;

        /// <summary>
        /// The five weights sum to 7.55. Money's 4 is about 53% of that total and health's 0.5
        /// about 7%.
        /// </summary>
        public const float RandomDropScoreWeight = 1.25f;
        public const float RandomDropHealthWeight = 0.5f;
        public const float RandomDropMoneyWeight = 4f;
        public const float RandomDropPrimarySkillWeight = 0.9f;
        public const float RandomDropSecondarySkillWeight = 0.9f;

        public const long ChargedAttackFirstInterval = 300;
        public const long ChargedAttackInterval = 400;
        public const long ChargedAttackFreezeTime = 750;

        /// <summary>
        /// Falls by 0.1 per level from 0.65 to 0.15. Other levels give 0.75, which is above the
        /// level-0 value.
        /// </summary>
        public static float ChargedAttackProtectionFactor(int chargeLevel)
        {
            switch (chargeLevel)
            {
                case 0: return 0.65f;
                case 1: return 0.55f;
                case 2: return 0.45f;
                case 3: return 0.35f;
                case 4: return 0.25f;
                case 5: return 0.15f;
                default: return 0.75f;
            }
        }

        /// <summary>
        /// Level + 2 for levels 0 to 5; other levels fall back to the level-0 cap of 2.
        /// </summary>
        public static int MaxCharge(int chargeLevel)
        {
            switch (chargeLevel)
            {
                case 0: return 2;
                case 1: return 3;
                case 2: return 4;
                case 3: return 5;
                case 4: return 6;
                case 5: return 7;
                default: return 2;
            }
        }

        /// <summary>
        /// GruntAI.FlockLogic passes this as the radius when it asks the entity hash for nearby
        /// entities.
        /// </summary>
        public const float Grunt_FlockVisionDistance = 2;

        /// <summary>
        /// GruntAI multiplies this by Grunt_FlockDistance: 0.75 × 1.2 = 0.9 is the range inside
        /// which neighbours push apart.
        /// </summary>
        public const float Grunt_FlockSeparationTolerance = 0.75f;

        /// <summary>
        /// This is the divisor in GruntAI's push weight 1 - d/1.2. Inside the 0.9 range, the weight
        /// runs from 1 at contact down to 0.25 at the edge.
        /// </summary>
        public const float Grunt_FlockDistance = 1.2f;

        public const int Burst_PursueDuration = 750; // 0,75 seconds.
        public const int Burst_PauseDuration = 500;

        #region Shop Upgrades Prices

        /// <summary>
        /// Indexed by the level already owned: 2000, 4000, 7000, 11000, 16000, 22000, with each gap
        /// 1000 larger than the one before. Any other level costs 0.
        /// </summary>
        public static int ShopUpgradeChargeLevelPrice(int currentLevel)
        {
            switch (currentLevel)
            {
                case 0: return 2000;
                case 1: return 4000;
                case 2: return 7000;
                case 3: return 11000;
                case 4: return 16000;
                case 5: return 22000;
                default: return 0;
            }
        }

        /// <summary>
        /// Same table as ShopUpgradeChargeLevelPrice; the health, primary skill, protection and
        /// throw-combo prices repeat it too.
        /// </summary>
        public static int ShopUpgradeDashLevelPrice(int currentLevel)
        {
            switch (currentLevel)
            {
                case 0: return 2000;
                case 1: return 4000;
                case 2: return 7000;
                case 3: return 11000;
                case 4: return 16000;
                case 5: return 22000;
                default: return 0;
            }
        }

        public static int ShopUpgradeHealthLevelPrice(int currentLevel)
        {
            switch (currentLevel)
            {
                case 0: return 2000;
                case 1: return 4000;
                case 2: return 7000;
                case 3: return 11000;
                case 4: return 16000;
                case 5: return 22000;
                default: return 0;
            }
        }

        public static int ShopUpgradePrimarySkillLevelPrice(int currentLevel)
        {
            switch (currentLevel)
            {
                case 0: return 2000;
                case 1: return 4000;
                case 2: return 7000;
                case 3: return 11000;
                case 4: return 16000;
                case 5: return 22000;
                default: return 0;
            }
        }

        public static int ShopUpgradeProtectionLevelPrice(int currentLevel)
        {
            switch (currentLevel)
            {
                case 0: return 2000;
                case 1: return 4000;
                case 2: return 7000;
                case 3: return 11000;
                case 4: return 16000;
                case 5: return 22000;
                default: return 0;
            }
        }

        /// <summary>
        /// A cheaper schedule: 1500 at level 0, then gaps of 1500, 2500, 3500, 4500 and 5500,
        /// reaching 19000 at level 5. Other levels cost 0.
        /// </summary>
        public static int ShopUpgradeSecondarySkillLevelPrice(int currentLevel)
        {
            switch (currentLevel)
            {
                case 0: return 1500;
                case 1: return 3000;
                case 2: return 5500;
                case 3: return 9000;
                case 4: return 13500;
                case 5: return 19000;
                default: return 0;
            }
        }

        public static int ShopUpgradeThrowComboLevelPrice(int currentLevel)
        {
            switch (currentLevel)
            {
                case 0: return 2000;
                case 1: return 4000;
                case 2: return 7000;
                case 3: return 11000;
                case 4: return 16000;
                case 5: return 22000;
                default: return 0;
            }
        }

        #endregion

        #region Power Ups Attributes
        
        /// <summary>
        /// Grows by 0.5 per level from 2.5 to 5; other levels use the level-0 radius.
        /// </summary>
        public static float PrimaryPowerUp_BombExplodeRadius(int level)
        {
            switch (level)
            {
                case 0: return 2.5f;
                case 1: return 3f;
                case 2: return 3.5f;
                case 3: return 4f;
                case 4: return 4.5f;
                case 5: return 5f;
                default: return 2.5f;
            }
        }

        /// <summary>
        /// Adds 250 per level, from 1250 to 2500.
        /// </summary>
        public static int PrimaryPowerUp_BombDamage(int level)
        {
            switch (level)
            {
                case 0: return 1250;
                case 1: return 1500;
                case 2: return 1750;
                case 3: return 2000;
                case 4: return 2250;
                case 5: return 2500;
                default: return 1250;
            }
        }

        /// <summary>
        /// Level + 3 missiles, from 3 to 8.
        /// </summary>
        public static int PrimaryPowerUp_MissileCount(int level)
        {
            switch (level)
            {
                case 0: return 3;
                case 1: return 4;
                case 2: return 5;
                case 3: return 6;
                case 4: return 7;
                case 5: return 8;
                default: return 3;
            }
        }

        public const float PowerUp_MissileRange = 15f;
        public const int PowerUp_MissileDamage = 2000;
        public const float PowerUp_MissileSpeed = 5f;
        public const int PowerUp_MissileLifespan = 3000;

        public const int PowerUp_ProximityMineDelay = 1500;

        /// <summary>
        /// Same damage ladder as PrimaryPowerUp_BombDamage, 1250 to 2500.
        /// </summary>
        public static int PowerUp_ProximityMineDamage(int level)
        {
            switch (level)
            {
                case 0: return 1250;
                case 1: return 1500;
                case 2: return 1750;
                case 3: return 2000;
                case 4: return 2250;
                case 5: return 2500;
                default: return 1250;
            }
        }

        /// <summary>
        /// Adds 0.1 per level, from 1.0 to 1.5; the explosion radius below grows twice as fast.
        /// </summary>
        public static float PowerUp_ProximityMineActivationRadius(int level)
        {
            switch (level)
            {
                case 0: return 1f;
                case 1: return 1.1f;
                case 2: return 1.2f;
                case 3: return 1.3f;
                case 4: return 1.4f;
                case 5: return 1.5f;
                default: return 1f;
            }
        }

        /// <summary>
        /// Adds 0.2 per level, from 1.5 to 2.5.
        /// </summary>
        public static float PowerUp_ProximityMineExplosionRadius(int level)
        {
            switch (level)
            {
                case 0: return 1.5f;
                case 1: return 1.7f;
                case 2: return 1.9f;
                case 3: return 2.1f;
                case 4: return 2.3f;
                case 5: return 2.5f;
                default: return 1.5f;
            }
        }

        public const int PowerUp_TimeBombActivationTime = 4000;

        /// <summary>
        /// Adds 0.25 per level, from 2.5 to 3.75.
        /// </summary>
        public static float PowerUp_TimeBombExplosionRadius(int level)
        {
            switch (level)
            {
                case 0: return 2.5f;
                case 1: return 2.75f;
                case 2: return 3f;
                case 3: return 3.25f;
                case 4: return 3.5f;
                case 5: return 3.75f;
                default: return 2.5f;
            }
        }

        /// <summary>
        /// Rises by 500 per level, except from level 2 to 3, which adds 1000 (2750 to 3750).
        /// </summary>
        public static int PowerUp_TimeBombDamage(int level)
        {
            switch (level)
            {
                case 0: return 1750;
                case 1: return 2250;
                case 2: return 2750;
                case 3: return 3750;
                case 4: return 4250;
                case 5: return 4750;
                default: return 1750;
            }
        }

        public const int PowerUp_MolotovDamageInterval = 250;

        public const float PowerUp_MolotovRadius = 3.5f;

        /// <summary>
        /// Adds 10 per level, from 75 to 125.
        /// </summary>
        public static int PowerUp_MolotovDamage(int level)
        {
            switch (level)
            {
                case 0: return 75;
                case 1: return 85;
                case 2: return 95;
                case 3: return 105;
                case 4: return 115;
                case 5: return 125;
                default: return 75;
            }
        }

        /// <summary>
        /// Adds 1000 per level, from 5000 to 10000.
        /// </summary>
        public static int PowerUp_MolotovDuration(int level)
        {
            switch (level)
            {
                case 0: return 5000;
                case 1: return 6000;
                case 2: return 7000;
                case 3: return 8000;
                case 4: return 9000;
                case 5: return 10000;
                default: return 5000;
            }
        }

        public const float PowerUp_TurretShotSpeed = 10f;

        public const int PowerUp_TurretShotInterval = 250;

        /// <summary>
        /// Adds 100 per level, from 500 to 1000.
        /// </summary>
        public static int PowerUp_TurretShotDamage(int level)
        {
            switch (level)
            {
                case 0: return 500;
                case 1: return 600;
                case 2: return 700;
                case 3: return 800;
                case 4: return 900;
                case 5: return 1000;
                default: return 500;
            }
        }

        public const int PowerUp_TurretShotLifespan = 7500;

        /// <summary>
        /// Adds 1000 per level, from 4000 to 9000.
        /// </summary>
        public static int PowerUp_TurretDuration(int level)
        {
            switch (level)
            {
                case 0: return 4000;
                case 1: return 5000;
                case 2: return 6000;
                case 3: return 7000;
                case 4: return 8000;
                case 5: return 9000;
                default: return 4000;
            }
        }

        public const int PowerUp_TeslaTurretDuration = 7500;

        public const int PowerUp_TeslaTurretShotInterval = 250;

        /// <summary>
        /// Adds 150 per level, from 750 to 1500.
        /// </summary>
        public static int PowerUp_TeslaTurretDamage(int level)
        {
            switch (level)
            {
                case 0: return 750;
                case 1: return 900;
                case 2: return 1050;
                case 3: return 1200;
                case 4: return 1350;
                case 5: return 1500;
                default: return 750;
            }
        }

        public const float PowerUp_TeslaTurretRange = 2f;

        /// <summary>
        /// Adds 500 per level, from 4000 to 6500; PowerUp_FakeBombLifespan uses the same table.
        /// </summary>
        public static int PowerUp_FakePlayerLifespan(int level)
        {
            switch (level)
            {
                case 0: return 4000;
                case 1: return 4500;
                case 2: return 5000;
                case 3: return 5500;
                case 4: return 6000;
                case 5: return 6500;
                default: return 4000;
            }
        }

        public static int PowerUp_FakeBombLifespan(int level)
        {
            switch (level)
            {
                case 0: return 4000;
                case 1: return 4500;
                case 2: return 5000;
                case 3: return 5500;
                case 4: return 6000;
                case 5: return 6500;
                default: return 4000;
            }
        }

        public const float PowerUp_FakePlayerSpeed = 2f;

        public const int PowerUp_HealthRegenShotInterval = 250;

        public const int PowerUp_HealthRegenLifespan = 10000;

        /// <summary>
        /// Adds 3 per level, from 15 to 30.
        /// </summary>
        public static int PowerUp_HealthRegenShotAmount(int level)
        {
            switch (level)
            {
                case 0: return 15;
                case 1: return 18;
                case 2: return 21;
                case 3: return 24;
                case 4: return 27;
                case 5: return 30;
                default: return 15;
            }
        }

        /// <summary>
        /// IceShieldAI runs one freeze pass per interval and advances its tick time by exactly this
        /// amount.
        /// </summary>
        public const int PowerUp_IceShieldDamageInterval = 200;

        /// <summary>
        /// IceShieldAI searches this radius around the shield, which is moved onto the player on
        /// every update.
        /// </summary>
        public const float PowerUp_IceShieldRadius = 3.25f;

        /// <summary>
        /// IceShieldAI reads this on every update with the current secondary skill level. It adds
        /// 1500 per level, from 7500 to 15000.
        /// </summary>
        public static int PowerUp_IceShieldDuration(int level)
        {
            switch (level)
            {
                case 0: return 7500;
                case 1: return 9000;
                case 2: return 10500;
                case 3: return 12000;
                case 4: return 13500;
                case 5: return 15000;
                default: return 7500;
            }
        }

        public const float PowerUp_ShieldProtection = 0.25f;

        /// <summary>
        /// Adds 1500 per level, from 5000 to 12500.
        /// </summary>
        public static int PowerUp_ShieldDuration(int level)
        {
            switch (level)
            {
                case 0: return 5000;
                case 1: return 6500;
                case 2: return 8000;
                case 3: return 9500;
                case 4: return 11000;
                case 5: return 12500;
                default: return 5000;
            }
        }

        public const int EarthquakeDuration = 5000;

        /// <summary>
        /// Falls by 0.05 per level, from 0.40 to 0.15.
        /// </summary>
        public static float PowerUp_EarthquakeSpeedFactor(int level)
        {
            switch (level)
            {
                case 0: return 0.40f;
                case 1: return 0.35f;
                case 2: return 0.30f;
                case 3: return 0.25f;
                case 4: return 0.20f;
                case 5: return 0.15f;
                default: return 0.40f;
            }
        }
        #endregion
    }
}
