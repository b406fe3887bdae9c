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

        public static EnemyAttributes GetAttributes(string id)
        {
            EnemyAttributes a = null;
            // Returns null for an unknown id.
            attributes.TryGetValue(id, out a);
            return a;
        }

        private static void LoadAttributes()
        {
            // Any failure, including Add throwing on a duplicate Name, is thrown on, so a broken
            // enemy file stops the game at once instead of leaving enemy types missing.
            try
            {
                var xml = Quasar.Global.Engine.ContentManager.Load<Quasar.ContentPipeline.XmlSource>("Enemies");
                var doc = XDocument.Parse(xml.XmlCode);
                foreach (var el in doc.Root.Elements())
                {
                    var att = EnemyAttributes.Parse(el);
                    attributes.Add(att.Name, att);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
