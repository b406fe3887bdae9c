using System;
using System.Collections.Generic;
using ZombieFootball.Logic;
using System.Xml.Linq;

namespace ZombieFootball.Logic
{
    static class EnemyAttributesManager
    {
        /// <summary>
        /// Runs once, on the first use of the class.
        /// </summary>
        static EnemyAttributesManager()
        {
            attributes = new Dictionary<string, EnemyAttributes>();
            LoadAttributes();
        }

        private static Dictionary<string, EnemyAttributes> attributes;

        public static Dictionary<string, EnemyAttributes> Attributes
        {
            get { return attributes; }
        }

        public static EnemyAttributes GetAttributes(string name)
        {
            EnemyAttributes enemyAttributes = null;
            // Returns null for an unknown name.
            attributes.TryGetValue(name, out enemyAttributes);
            return enemyAttributes;
        }

        private static void LoadAttributes()
        {
            // Any failure, including Add throwing on a duplicate Name, is thrown on, so a broken
            // enemy file stops the game at once instead of leaving enemy types missing.
            var xml = Quasar.Global.Engine.ContentManager.Load<Quasar.ContentPipeline.XmlSource>("Enemies");
            var doc = XDocument.Parse(xml.XmlCode);
            foreach (var el in doc.Root.Elements())
            {
                var enemyAttributes = EnemyAttributes.Parse(el);
                attributes.Add(enemyAttributes.Name, enemyAttributes);
            }
        }
    }
}
