using UnityEngine;

namespace Data
{
    /// <summary>
    /// Soft-currency changes on the persistent Data object: reward ads add coins, continues spend
    /// them.
    /// </summary>
    public class SoftPurchaseHandler : MonoBehaviour
    {
        public delegate void CurrencyIncreased(int newTotal);
        public static event CurrencyIncreased OnCurrencyIncreased;

        public static SoftPurchaseHandler Instance;

        public int RewardAmount = 50;

        private void Awake()
        {
            // Only the first instance is used; later copies stay but do nothing.
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void RewardAdViewed()
        {
            DataManager.Data.TotalCoins += RewardAmount;
            if (OnCurrencyIncreased != null) OnCurrencyIncreased(DataManager.Data.TotalCoins);
        }

        /// <summary>
        /// Takes the amount only when the total covers it; returns whether it did.
        /// </summary>
        public bool SpendCoins(int amount)
        {
            if (DataManager.Data.TotalCoins < amount) return false;
            DataManager.Data.TotalCoins -= amount;
            return true;
        }
    }
}
