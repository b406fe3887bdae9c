using System.Collections.Generic;
using System.Xml.Linq;

namespace ZombieFootball.Logic.Waves
{
    /// <summary>
    /// The wave data, loaded once from the "Waves" content XML: each child of the root is one wave
    /// group (see WaveGroup.Parse), and one period ("match") plays the groups in order. Later
    /// periods repeat the groups with tougher, better-paying enemies.
    /// </summary>
    class WaveDefinition
    {
        /// <summary>
        /// Added to each factor for every full period played: in the third period (period 2)
        /// enemies have 1.5 times the life and give twice the score.
        /// </summary>
        private const float LifeStepPerPeriod = 0.25f;
        private const float SpeedStepPerPeriod = 0.05f;
        private const float FireRateStepPerPeriod = 0.1f;
        private const float DamageStepPerPeriod = 0.15f;
        private const float ScoreStepPerPeriod = 0.5f;

        private static WaveDefinition definition;

        private List<WaveGroup> groups = new List<WaveGroup>();

        public static WaveDefinition Definition
        {
            get
            {
                if (definition == null)
                {
                    definition = Load();
                }
                return definition;
            }
        }

        /// <summary>
        /// Waves in one period: the number of groups.
        /// </summary>
        public int WaveCount { get { return groups.Count; } }

        /// <summary>
        /// A new instance of wave number <paramref name="wave"/> (0, 1, 2, ... across periods): a
        /// wave picked from group wave % WaveCount, scaled for period wave / WaveCount.
        /// </summary>
        public WaveInstance GetWave(int wave)
        {
            int period = wave / WaveCount;
            WaveModifier modifier = new WaveModifier(
                1 + LifeStepPerPeriod * period,
                1 + SpeedStepPerPeriod * period,
                1 + FireRateStepPerPeriod * period,
                1 + DamageStepPerPeriod * period,
                1 + ScoreStepPerPeriod * period);

            return new WaveInstance(modifier, groups[wave % WaveCount].GetWave());
        }

        private static WaveDefinition Load()
        {
            WaveDefinition def = new WaveDefinition();
            var xml = Quasar.Global.Engine.ContentManager.Load<Quasar.ContentPipeline.XmlSource>("Waves");
            var doc = XDocument.Parse(xml.XmlCode);
            foreach (XElement el in doc.Root.Elements())
            {
                def.groups.Add(WaveGroup.Parse(el));
            }
            return def;
        }
    }
}
