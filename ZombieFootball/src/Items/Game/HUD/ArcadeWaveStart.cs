/*
 * Shows the arcade wave intro. When the stage raises its wave-start event, four splat texts get
 * their text and staggered delays: the match number, the quarter or sudden death, the wave name,
 * and GO. A timer starts at the same moment. Each update compares elapsed seconds with that start
 * and plays a stab sound as each of the first two texts appears, then the go sound at the
 * three-second mark. Three flags make each sound fire once per wave.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Audios;
using Quasar.Render;
using Quasar.Textures;
using ZombieFootball.Logic;
using Microsoft.Xna.Framework.Input;
using Quasar.Input;
using Quasar.Language;
using Quasar.Global;
using ZombieFootball.Logic.Mode.Arcade;
using Quasar.Elements.Cameras;

namespace ZombieFootball.Items.Game.HUD
{
    class ArcadeWaveStart : RenderItem 
    {
        private SplatItem matchText;
        private SplatItem quarterText;
        private SplatItem waveNameText;
        /// <summary>
        /// Engine time in seconds at the last wave start; DoUpdate measures every sound cue from
        /// it.
        /// </summary>
        float time;
        private SimpleAudio stabAudio;
        private SimpleAudio goAudio;
        /// <summary>
        /// Cue flags, reset on each wave start, so each sound plays once per wave.
        /// </summary>
        bool match = false;
        bool period = false;
        bool go = false;
        private SplatItem goText;

        public ArcadeWaveStart(Stage stage)
        {
            matchText = new SplatItem(new Vector2(256, 64), Quasar.GameUtils.Template.GameTemplate.TitleFont, TextureManager.Textures["HUD/Splat"]);
            matchText.Transform.Translation = new Vector3(-Camera2D.PseudoBackBufferWidth * 0.1f, Camera2D.PseudoBackBufferHeight * 0.15f, 0);            
            matchText.Duration = 2500; //500+2000
            
            this.addChild(matchText);

            quarterText = new SplatItem(new Vector2(256, 64), Quasar.GameUtils.Template.GameTemplate.TitleFont, TextureManager.Textures["HUD/Splat"]);
            quarterText.Transform.Translation = new Vector3(Camera2D.PseudoBackBufferWidth * 0.1f, -Camera2D.PseudoBackBufferHeight * 0.15f, 0);            
            quarterText.Duration = 1500; //1000+500
            this.addChild(quarterText);

            waveNameText = new SplatItem(new Vector2(256, 64), Quasar.GameUtils.Template.GameTemplate.TitleFont, TextureManager.Textures["HUD/Splat"]);
            waveNameText.Transform.Translation = new Vector3(0, Camera2D.PseudoBackBufferHeight * 0.1f, 0);            
            waveNameText.Duration = 1500; //1000+500
            this.addChild(waveNameText);

            goText = new SplatItem(new Vector2(256, 64), Quasar.GameUtils.Template.GameTemplate.TitleFont, TextureManager.Textures["HUD/Splat"]);
            goText.Transform.Translation = new Vector3(0, -Camera2D.PseudoBackBufferHeight * 0.1f, 0);
            goText.Duration = 1000; //500+500
            goText.Text = LanguageManager.Texts["GO!"];
            this.addChild(goText);

            stage.OnWaveStart += OnWaveStart;

            stabAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Stab"]);
            goAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Go"]);  
        }

        private void OnWaveStart(Stage stage, int wave)
        {
            // The match label is a localized format string; FullPeriods counts from zero, so after
            // two full periods it reads as match 3.
            matchText.Text = string.Format(LanguageManager.Texts["MATCH_{0}"], stage.WaveManager.FullPeriods + 1);
            matchText.DoSplat(500); //0.5 seg delay
            // The last wave of a period is sudden death: with four waves per period, wave indexes
            // 0 to 2 show quarters 1 to 3 and index 3 shows the sudden-death text.
            if (stage.WaveManager.WaveInPeriod < stage.WaveManager.WavesPerPeriod - 1)
            {
                quarterText.Text = string.Format(LanguageManager.Texts["QUARTER_{0}"], stage.WaveManager.WaveInPeriod + 1);
            }
            else
            {
                quarterText.Text = LanguageManager.Texts["SUDDEN_DEATH"];
            }
            quarterText.DoSplat(1500); //1.5 seg delay

            // The wave's name is itself used as a language key.
            waveNameText.Text = LanguageManager.Texts[stage.WaveManager.WaveInstance.WaveName];
            waveNameText.DoSplat(3000); //3 seg delay

            goText.DoSplat(3000); //3 seg delay

            // Restarts the cue clock and clears the flags so DoUpdate replays the sounds for this
            // wave.
            time = Timer.DefaultTimer.TotalTimeSeconds;
            match = false;
            period = false;
            go = false;
        }

        protected override void DoUpdate()
        {
            base.DoUpdate();
            // The thresholds below match the splat delays: 0.5 s for the match text, 1.5 s for the
            // quarter text, 3 s for the wave name and GO.
            var elapsed = Timer.DefaultTimer.TotalTimeSeconds - time;
            if (!match && elapsed > 0.5f)
            {
                match = true;
                stabAudio.Start();
                // Returning starts at most one sound per frame; a later cue that is already due
                // plays on a following update.
                return;
            }
            if (!period && elapsed > 0.5f + 1f)
            {
                period = true;
                stabAudio.Start();
                return;
            }
            if (!go && elapsed > 0.5f + 1f + 1.5f)
            {
                go = true;
                goAudio.Start();
            }
            
        }
    }
}
