/*
 * Connects the offer wall manager to TapjoyPlugin: its events are forwarded as messages to the
 * manager object found by name, and the manager's calls map to showing offers or a full-screen ad,
 * loading points and spending points. Playlist muting in MasterAudio is saved before the wall
 * opens and restored when it closes.
 */
using System.Collections.Generic;
using Lanroro;
using UnityEngine;

namespace Lanroro
{
    public class OfferWallPluginTapjoy
    {
        /// <summary>
        /// Set from the optional direct config flag; when true, showing the wall plays a
        /// full-screen ad instead of the offer list.
        /// </summary>
        private static bool directPlay = false;
        private static bool musicMuted;

        // Plugins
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
            // Each forwarder looks the target up by name when the event fires, so the manager
            // object must keep that name and be active then; calling setup twice adds every
            // forwarder twice.
            TapjoyPlugin.connectCallSucceeded += () => GameObject.Find(target).SendMessage("OnOfferWallConnected");
            TapjoyPlugin.viewClosed += (p0) =>
                {
                    MasterAudio.PlaylistsMuted = musicMuted;
                    GameObject.Find(target).SendMessage("OnOfferWallClosed");
                };
            // The point count is passed on so OnBalanceLoaded receives the balance.
            TapjoyPlugin.getTapPointsSucceeded += (p0) => GameObject.Find(target).SendMessage("OnBalanceLoaded", p0);
            TapjoyPlugin.spendTapPointsSucceeded += (p0) => GameObject.Find(target).SendMessage("OnBalanceSpent");
            TapjoyPlugin.tapPointsEarned += (p0) => GameObject.Find(target).SendMessage("OnBalanceEarned");
            TapjoyPlugin.spendTapPointsFailed += () => GameObject.Find(target).SendMessage("OnBalanceSpendFailed");

            TapjoyPlugin.RequestTapjoyConnect((string)config["appId"], (string)config["appSecret"]);
            TapjoyPlugin.getFullScreenAdSucceeded += () =>
                {
                    NativeUtils.HideProgressHUD();
                    // Saves the mute state before forcing playlists silent for the ad; viewClosed
                    // restores it.
                    musicMuted = MasterAudio.PlaylistsMuted;
                    MasterAudio.PlaylistsMuted = true;
                    TapjoyPlugin.ShowFullScreenAd();
                };
            TapjoyPlugin.getFullScreenAdFailed += () =>
                {
                    NativeUtils.HideProgressHUD();
                    NativeUtils.ShowMessage("Error", "There is no Ad available!", "Cancel");
                };

            if (config.ContainsKey("direct"))
            {
                directPlay = (bool)config["direct"];
            }

            new GameObject("TapjoyPlugin", typeof(TapjoyPlugin));
        }

        public static bool CanShowOfferWall()
        {
            return true;
        }

        public static void ShowOfferWall()
        {
            if (directPlay)
            {
                NativeUtils.ShowProgressHUD();
                TapjoyPlugin.GetFullScreenAd();
            }
            else
            {
                // Only records the mute state here; the offer list does not mute playlists, and
                // viewClosed restores the saved value.
                musicMuted = MasterAudio.PlaylistsMuted;
                TapjoyPlugin.ShowOffers();
            }
        }

        public static void LoadBalance()
        {
            TapjoyPlugin.GetTapPoints();
        }

        public static void SpendBalance(int balance)
        {
            TapjoyPlugin.SpendTapPoints(balance);
        }
    }
}
