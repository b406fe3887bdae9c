namespace ZombieFootball.Logic.PowerUp
{
    /// <summary>
    /// Launch parameters of a missile. Stage reuses one instance for all missiles of a launch and
    /// only changes missileId, so MissileAI copies the value when it attaches.
    /// </summary>
    class MissileInitData
    {
        /// <summary>
        /// 0 for the first missile of a launch, 1 for the second, and so on.
        /// </summary>
        public int missileId;

        public MissileInitData()
        {
        }
    }
}
