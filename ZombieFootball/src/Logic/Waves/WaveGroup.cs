/*
 * Holds one or more Waves parsed from XML, each with a weight, and returns one at random with
 * chance proportional to its weight. Parse fills both the list and the running total that GetWave
 * draws against.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quasar.Global;

namespace ZombieFootball.Logic.Waves
{
    class WaveGroup
    {
        private float totalWeight = 0.0f;
        private List<KeyValuePair<float, Wave>> weightedWaves = new List<KeyValuePair<float, Wave>>();

        public Wave GetWave()
        {
            // Example: weights 1 and 3 give totalWeight 4. A draw of 2.5 passes the first wave at
            // sum 1 and returns the second at sum 4.
            float random = GameMath.Random.NextFloat(totalWeight);
            float total = 0.0f;

            foreach (KeyValuePair<float, Wave> weightedWave in weightedWaves)
            {
                total += weightedWave.Key;
                if (total > random)
                {
                    return weightedWave.Value;
                }
            }
            // Fallback, reached only if no running sum exceeds the draw.
            return weightedWaves[weightedWaves.Count - 1].Value;
        }

        public static WaveGroup Parse(XElement xe)
        {
            WaveGroup waveGroup = new WaveGroup();

            bool multi = xe.ParseBoolAttribute("multi", false);
            if (multi)
            {
                foreach (XElement node in xe.Elements("Wave"))
                {
                    float weight = node.ParseFloatAttribute("weight");
                    Wave wave = Wave.Parse(node);

                    waveGroup.weightedWaves.Add(new KeyValuePair<float, Wave>(weight, wave));
                    waveGroup.totalWeight += weight;
                }
            }
            else
            {
                // Without multi="true", the element itself is parsed as the single wave, with
                // weight 1.
                Wave wave = Wave.Parse(xe);
                waveGroup.weightedWaves.Add(new KeyValuePair<float, Wave>(1.0f, wave));
                waveGroup.totalWeight = 1.0f;
            }
            return waveGroup;
        }
    }
}
