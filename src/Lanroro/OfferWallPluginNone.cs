/*
 * Provides offer wall handlers that do nothing and report the wall as unavailable, so the
 * manager's CanShowOfferWall returns false when this is the only plugin registered.
 */
using System.Collections.Generic;
using Lanroro;

namespace Lanroro
{
    public class OfferWallPluginNone
    {
        /// <summary>
        /// Each call adds another copy of every handler, so this should run once.
        /// </summary>
        public static void Register()
        {
            OfferWallManager._SetupOfferWall += SetupOfferWall;
            OfferWallManager._LoadBalance += LoadBalance;
            OfferWallManager._ShowOfferWall += ShowOfferWall;
            OfferWallManager._SpendBalance += SpendBalance;
            OfferWallManager._CanShowOfferWall += CanShowOfferWall;
        }

        public static void SetupOfferWall(string target, Dictionary<string, object> config)
        {
        }

        public static bool CanShowOfferWall()
        {
            return false;
        }

        public static void ShowOfferWall()
        {
        }

        public static void LoadBalance()
        {
        }

        public static void SpendBalance(int balance)
        {
        }
    }
}
