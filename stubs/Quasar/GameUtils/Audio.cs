// Stand-in for Quasar.GameUtils: only the members Zombie Football calls (the music player; it plays nothing).
namespace Quasar.GameUtils.Audio
{
    /// <summary>
    /// The music tracks: Start and Stop only mark it playing, Volume is only kept.
    /// </summary>
    public class Jukebox
    {
        private static Jukebox instance;

        private Jukebox()
        {
            Volume = 1f;
        }

        public static Jukebox Instance
        {
            get
            {
                if (instance == null)
                    instance = new Jukebox();
                return instance;
            }
        }

        public bool Playing { get; private set; }

        public float Volume { get; set; }

        public void Start()
        {
            Playing = true;
        }

        public void Stop()
        {
            Playing = false;
        }
    }
}
