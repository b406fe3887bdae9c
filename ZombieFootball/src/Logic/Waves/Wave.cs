using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quasar.Global;
using Microsoft.Xna.Framework;

namespace ZombieFootball.Logic.Waves
{
    /// <summary>
    /// The Wave object contains a group of EnemySpawns.
    /// </summary>
    class Wave
    {
        /// <summary>
        /// The EnemySpawn object contains information about when an enemy should spawn.
        /// </summary>
        public class EnemySpawn
        {
            EnemyAttributes enemy;
            int interval;
            int from;
            int to;
            Vector2 minPos;
            Vector2 maxPos;
            EnemyModifier modifier;

            /// <summary>
            /// Gets the enemy attributes that will be used to spawn the enemy.
            /// </summary>
            public EnemyAttributes Enemy
            {
                get
                {
                    return enemy;
                }
            }

            /// <summary>
            /// Gets the interval between the stage time and the spawn.
            /// </summary>
            public int Interval
            {
                get
                {
                    return interval;
                }
            }

            /// <summary>
            /// Gets the stage time where the enemy may begin spawning.
            /// </summary>
            public int From
            {
                get
                {
                    return from;
                }
            }

            /// <summary>
            /// Gets the stage time where the enemy should stop spawning.
            /// </summary>
            public int To
            {
                get
                {
                    return to;
                }
            }

            /// <summary>
            /// Gets the optional spawn position for the spawning enemy.
            /// </summary>
            public Vector2 GetPosition()
            {
                // Uniform in the box between minPos and maxPos; these default to (0,0) and (1,1)
                // when the attributes are missing.
                return new Vector2(GameMath.Random.NextFloat(minPos.X, maxPos.X), GameMath.Random.NextFloat(minPos.Y, maxPos.Y));
            }

            /// <summary>
            /// Gets the optional modifier.
            /// </summary>
            public EnemyModifier Modifier
            {
                get
                {
                    return modifier;
                }
            }

            /// <summary>
            /// Parse this xml element and get the Enemyspawn that is described by it.
            /// </summary>
            /// <param name="xe">The xml element to parse</param>
            /// <returns>The EnemySpawn object that is described by the xml element
            /// that was provided.</returns>
            public static EnemySpawn Parse(XElement xe)
            {
                EnemySpawn enemySpawn = new EnemySpawn();

                enemySpawn.enemy = EnemyAttributesManager.GetAttributes(xe.GetAttribute("enemy"));
                enemySpawn.interval = xe.ParseIntAttribute("interval");
                enemySpawn.from = xe.ParseIntAttribute("from");
                enemySpawn.to = xe.ParseIntAttribute("to");
                enemySpawn.minPos = xe.ParseVector2Attribute("minPos", Vector2.Zero);
                enemySpawn.maxPos = xe.ParseVector2Attribute("maxPos", Vector2.One);
                // The Modifier child may be missing, in which case null is passed to
                // EnemyModifier.Parse.
                enemySpawn.modifier = EnemyModifier.Parse(xe.Element("Modifier"));
                return enemySpawn;
            }
        }

        /* wave */
        int length;
        string name;
        List<EnemySpawn> enemySpawns = new List<EnemySpawn>();

        /// <summary>
        /// Gets the length of this wave in stage ticks.
        /// </summary>
        public int Length
        {
            get
            {
                return length;
            }
        }

        /// <summary>
        /// Gets the name of this wave.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets the list of EnemySpawns that should be active for this wave.
        /// </summary>
        public List<EnemySpawn> EnemySpawns
        {
            get
            {
                return enemySpawns;
            }
        }

        /// <summary>
        /// Parse the Wave from the provided xml element.
        /// </summary>
        /// <param name="xe">The xml element from which this Wave must be created.</param>
        /// <returns>The Wave that was described by this xml element.</returns>
        public static Wave Parse(XElement xe)
        {
            Wave wave = new Wave();

            wave.length = xe.ParseIntAttribute("length");
            wave.name = xe.GetAttribute("name");
            // Only direct "Spawn" children are read, in document order.
            foreach (XElement node in xe.Elements("Spawn"))
            {
                wave.enemySpawns.Add(EnemySpawn.Parse(node));
            }
            return wave;
        }
    }
}
