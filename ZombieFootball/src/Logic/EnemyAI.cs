using System.Collections.Generic;
using System.Linq;

namespace ZombieFootball.Logic
{
    /// <summary>
    /// The enemy AI (artificial intelligence) unit will handle
    /// any movement for the enemy. There are two different types
    /// of enemy AI for zombie football, the grunts and the burst.
    /// The grunts will just move towards the player while the burst
    /// will burst towards the player after charging up.
    /// </summary>
    abstract class EnemyAI
    {
        /// <summary>
        /// There is one shared AI object per mode, so an AI must not keep per-enemy state in its
        /// fields; per-enemy setup belongs in AttachToEnemy.
        /// </summary>
        private static Dictionary<EnemyAIMode, EnemyAI> enemyAIs = new Dictionary<EnemyAIMode, EnemyAI>(2);

        /// <summary>
        /// Update the enemy using this specific AI.
        /// </summary>
        /// <param name="enemy">The enemy that will be updated.</param>
        public abstract void Update(Enemy enemy);

        /// <summary>
        /// Called when a enemy is attached to this controller.
        /// </summary>
        /// <param name="enemy">The enemy that is attached.</param>
        public virtual void AttachToEnemy(Enemy enemy)
        {
        }

        /// <summary>
        /// Called when a enemy gets detached from this controller.
        /// </summary>
        /// <param name="enemy">The enemy that is detached.</param>
        public virtual void DetachFromEnemy(Enemy enemy)
        {
        }
        
        // When the class is initialized, all AI's are created.
        static EnemyAI()
        {
            // Adding a new mode needs an entry here, otherwise GetEnemyAI returns null for it.
            enemyAIs.Add(EnemyAIMode.Grunt, new ZombieFootball.Logic.AI.GruntAI());
            enemyAIs.Add(EnemyAIMode.Burst, new ZombieFootball.Logic.AI.BurstAI());
        }

        /// <summary>
        /// Gets the requested enemy AI, if the AI was not found, null is
        /// returned instead.
        /// </summary>
        /// <param name="mode">The AI type to get.</param>
        /// <returns>The requested enemy AI.</returns>
        public static EnemyAI GetEnemyAI(EnemyAIMode mode)
        {
            EnemyAI ai;
            // On a miss TryGetValue leaves ai as null, which is then returned.
            enemyAIs.TryGetValue(mode, out ai);
            return ai;
        }
    }
}
