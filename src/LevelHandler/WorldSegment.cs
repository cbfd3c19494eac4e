/*
 * Tags a background tile with its difficulty and the points where explosions may spawn on it.
 */
using UnityEngine;

namespace LevelHandler
{
	public class WorldSegment : MonoBehaviour
	{
		public Transform[] ExplosionPositions;
		public GameController.DifficultySettings Difficulty;
	}
}
