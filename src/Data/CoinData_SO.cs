/*
 * Holds one coin pattern: a 3-lane by 10-row grid of cells that get a coin, with a height for each
 * cell.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Data
{
    [CreateAssetMenu(fileName = "CoinPositions", menuName = "Rot Run/Coin Position data")]
    public class CoinData_SO : SerializedScriptableObject
    {
        public bool[,] Positions = new bool[3, 10];
        [Header("Vertical Positions - Between 0 and 5")]
        public int[,] VerticalPositions = new int[3, 10];

    }
}
