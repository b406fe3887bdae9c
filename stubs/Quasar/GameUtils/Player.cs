// Stand-in for Quasar.GameUtils: only the members Zombie Football calls (the signed-in player of a pad).
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;

namespace Quasar.GameUtils.Player
{
    /// <summary>
    /// The platform side of a player: read from PlatformInterface.Instance.GetGamer.
    /// </summary>
    public static class Player
    {
        public static bool IsSignedIn(PlayerIndex playerIndex)
        {
            return PlatformInterface.Instance != null && PlatformInterface.Instance.GetGamer(playerIndex) != null;
        }

        /// <summary>
        /// The gamertag, or "" when nobody is signed in on that pad.
        /// </summary>
        public static string GetPlayerName(PlayerIndex playerIndex)
        {
            if (!IsSignedIn(playerIndex))
                return "";
            return PlatformInterface.Instance.GetGamer(playerIndex).Gamertag;
        }

        public static void SetPresence(GamerPresenceMode presenceMode)
        {
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
                if (IsSignedIn(p))
                    PlatformInterface.Instance.GetGamer(p).SetPresence(presenceMode);
        }

        public static void SetPresence(GamerPresenceMode presenceMode, int presenceValue)
        {
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
                if (IsSignedIn(p))
                    PlatformInterface.Instance.GetGamer(p).SetPresence(presenceMode, presenceValue);
        }
    }
}
