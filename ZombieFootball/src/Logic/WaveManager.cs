/*
 * Steps through waves from the shared WaveDefinition. Start loads wave 0, StartWave stamps the
 * wave's start time, and NextWave loads the next index. Update advances the current wave and
 * raises OnWaveEnd once no enemies are alive and the wave's length has passed.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Logic;
using Quasar.Global;
using ZombieFootball.Logic.Waves;

namespace ZombieFootball.Logic
{
    class WaveManager
    {
        public event WaveHandler OnWaveEnd;

        private WaveDefinition definition;
        private WaveInstance waveInstance;
        private Stage stage;
        private int currentWave = 0;

        public WaveInstance WaveInstance { get { return waveInstance; } }
        /// <summary>
        /// For example, with WaveCount 5 and currentWave 12, FullPeriods is 2 and WaveInPeriod is
        /// 2.
        /// </summary>
        public int FullPeriods { get { return currentWave / definition.WaveCount; } }
        public int WaveInPeriod { get { return currentWave % definition.WaveCount; } }
        public int WavesPerPeriod { get { return definition.WaveCount; } }

        public WaveManager(Stage stage)
        {
            this.stage = stage;

            this.definition = WaveDefinition.Definition;
        }

        public int CurrentWave { get { return currentWave; } }

        public void Start()
        {
            this.waveInstance = definition.GetWave(0);
        }

        public void NextWave()
        {
            ++currentWave;
            this.waveInstance = definition.GetWave(currentWave);
        }

        public void StartWave()
        {
            this.waveInstance.Start(stage.Timer.TotalTime);
        }

        public void Update()
        {
            waveInstance.Update(stage);

            // Nothing latches this condition, so OnWaveEnd fires on every Update for as long as it
            // holds.
            if (stage.AliveEnemiesCount == 0 && stage.Timer.TimeSince(waveInstance.WaveStartTime) > waveInstance.Length)
            {
                if (OnWaveEnd != null)
                    OnWaveEnd(currentWave);
            }
        }

        public delegate void WaveHandler(int wave);
        
    }
}
