/*
 * Describes one obstacle segment: its difficulty, blocked lanes, letter lane and candidate coin
 * patterns. Odin serializes the bool[,] fields, which are indexed [lane, 0].
 */
using UnityEngine;
using Sirenix.OdinInspector;

using Data;

namespace Obstacles
{
	public class Segment : SerializedMonoBehaviour
	{
		public CoinData_SO[] PatternStorage;

		public CoinData_SO CoinPattern
		{
			get
			{
				// Picks again on every read, so two reads may return different patterns.
				return PatternStorage[Random.Range(0, PatternStorage.Length)];
			}
		}

		public GameController.DifficultySettings Difficulty;

		[Header("Blocked Lanes")]
		[ShowInInspector]
		public bool[,] BlockedLanes = new bool[3,1];

		[Header("Letter Lane Position")]
		[ShowInInspector]
		public bool[,] LetterPositionX = new bool[3, 1];

		public Transform LetterPosition;
	}
}
