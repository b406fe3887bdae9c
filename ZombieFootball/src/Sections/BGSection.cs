using Quasar.GameUtils.Sections;
using ZombieFootball.Scenes;

namespace ZombieFootball.Sections
{
    /// <summary>
    /// The background section renders the background of the
    /// game, only one scene (the background scene) is added and this
    /// is rendered in the background with a low depth value.
    /// </summary>
    class BGSection : ExtraSection
    {
        /// <summary>
        /// Created eagerly when the class is first touched, so Instance is never null and
        /// HasInstance is always true.
        /// </summary>
        private static BGSection instance = new BGSection();

        /// <summary>
        /// Gets the singleton background section instance.
        /// </summary>
        public static BGSection Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Gets whether or not an instance of the background section is currently active.
        /// </summary>
        public static bool HasInstance
        {
            get
            {
                return instance != null;
            }
        }

        /// <summary>
        /// Constructs a new background section instance.
        /// </summary>
        public BGSection()
            : base(Priority.None)
        {
        }

        /// <summary>
        /// Initialize all needed scenes for this section.
        /// </summary>
        protected override void initScenes()
        {
            // The background scene is the only scene this section adds.
            AddScene(BGScene.Instance, true);
        }
    }
}
