/*
 * Drives an offer wall through static delegates that the registered plugin fills in, and receives
 * plugin results as messages sent to this object's name. Connecting, closing the wall and earning
 * points all reload the balance; a positive balance is spent and, once the spend succeeds,
 * reported to onOfferWallEarned with the amount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lanroro
{
    public class OfferWallManager : Config<OfferWallManager, Dictionary<string, object>>
    {
        public static Action<string, Dictionary<string, object>> _SetupOfferWall;
        public static Action _ShowOfferWall;
        public static Action _LoadBalance;
        public static Action<int> _SpendBalance;
        public static Func<bool> _CanShowOfferWall;

        // 奖励回调
        public static Action<int> onOfferWallEarned;

        /// <summary>
        /// Amount of a spend in flight, or zero; while nonzero, new spends and earn notifications
        /// are ignored.
        /// </summary>
        public int charging;
        private int loadedBalance;

        protected override void Setup()
        {
            RegisterPlugin((string)content["plugin"]);
            _SetupOfferWall(name, content);
        }

        public void ShowOfferWall()
        {
            _ShowOfferWall();
        }

        public bool CanShowOfferWall()
        {
            return _CanShowOfferWall();
        }

        void OnOfferWallConnected()
        {
            LoadBalance();
        }

        void LoadBalance()
        {
            _LoadBalance();
        }

        void OnOfferWallClosed()
        {
            LoadBalance();
        }

        void OnBalanceLoaded(int balance)
        {
            loadedBalance = balance;
            if (balance > 0)
            {
                SpendBalance(balance);
            }
        }

        void OnBalanceEarned()
        {
            if (charging != 0)
            {
                return;
            }

            LoadBalance();
        }

        public void SpendBalance(int balance)
        {
            // With no listener the amount is kept rather than spent; for example, a loaded balance
            // of 50 stays in loadedBalance until SpendBalance() is called.
            if (onOfferWallEarned == null)
            {
                loadedBalance = balance;
                return;
            }

            if (charging != 0)
            {
                return;
            }
            charging = balance;
            _SpendBalance(balance);
        }

        public void SpendBalance()
        {
            if (loadedBalance != 0)
            {
                // Zeroed before spending; if there is still no listener, the inner call stores the
                // amount again.
                int tmp = loadedBalance;
                loadedBalance = 0;
                SpendBalance(tmp);
            }
        }

        void OnBalanceSpent()
        {
            onOfferWallEarned(charging);
            charging = 0;
            LoadBalance();
        }

        void OnBalanceSpendFailed()
        {
            charging = 0;
            LoadBalance();
        }
    }
}
