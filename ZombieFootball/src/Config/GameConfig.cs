/*
 * Holds the game's persisted settings as one shared object created by the static initializer,
 * grouping general, graphics, game and neutral sections under a ConfigFile built with "config.xml"
 * and "Config". The static properties read and write through that single instance, so callers use
 * GameConfig.Graphics, VibrationEnabled or MusicVolume instead of building their own. LoadConfig
 * and SaveConfig only forward to the base Load and Save on that instance.
 */
using Quasar.GameUtils.Config;
using Quasar.GameUtils.Neutral.Config;
using ZombieFootball.Config;

namespace ZombieFootball.Config
{
	internal class GameConfig : ConfigFile
	{		
		/// <summary>
		/// Created eagerly, so every static accessor works with no setup call; the public
		/// constructor can still build further, separate instances that these accessors never see.
		/// </summary>
		private static GameConfig instance = new GameConfig();
		private GeneralConfigSection generalConfig;
		private GraphicsConfigSection graphicsConfig;
		private NeutralConfigSection neutralConfig;
        private GameConfigSection gameConfig;

		public static GameConfig Instance
		{
			get
			{
				return instance;
			}
		}        

        public static GraphicsConfigSection Graphics
        {
            get
            {
                return instance.graphicsConfig;
            }
        }

		public GameConfig()
			: base("config.xml", "Config")
		{
            generalConfig = new GeneralConfigSection(0.8f, 0.6f);
			AddItem(generalConfig);
            graphicsConfig = new GraphicsConfigSection(1280, 720, false, true, false);            
			AddItem(graphicsConfig);
            gameConfig = new GameConfigSection();
			AddItem(gameConfig);
			neutralConfig = new NeutralConfigSection();
			AddItem(neutralConfig);
		}

		public static bool VibrationEnabled
		{
			get
			{
				return instance.generalConfig.VibrationEnabled;
			}

			set
			{
				instance.generalConfig.VibrationEnabled = value;
			}
		}

		public static float MusicVolume
		{
			get
			{
				return instance.generalConfig.MusicVolume;
			}

			set
			{
				instance.generalConfig.MusicVolume = value;
			}
		}

		public static void SaveConfig()
		{
			instance.Save();
		}

		public static void LoadConfig()
		{
			instance.Load();
		}
	}
}
