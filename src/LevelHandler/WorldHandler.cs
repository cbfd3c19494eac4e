/*
 * Scrolls background tiles toward the camera and recycles them. Awake clones the early and medium
 * prefabs into one pool. PrePlot shuffles the pool and lays out the first four tiles of the
 * current difficulty. Mainloop moves the active tiles each frame; a tile that passes behind the
 * camera is hidden, and a hidden tile of the same difficulty takes its place at the back of the
 * row. The pool is reshuffled whenever the pick offset wraps.
 */
using UnityEngine;

namespace LevelHandler
{
	public class WorldHandler : MonoBehaviour
	{
		[Space(10)]
		public float Speed = 12f;
		public float PositionGap = 30f;

		[HideInInspector]
		public Transform LastSegment;
		private WorldSegment _lastSegment;

		private GameController.DifficultySettings _difficulty;

		public WorldSegment[] EarlySegments;
		public WorldSegment[] MedSegments;

		private WorldSegment[] _earlyTilesStorage;
		private WorldSegment[] _medTilesStorage;
		/// <summary>
		/// Holds every tile of both kinds; only tiles whose Difficulty equals _difficulty are ever
		/// shown.
		/// </summary>
		private WorldSegment[] _currentTiles;

		private int _visibleTiles = 4;

		private int _numberOfCurrentTiles;
		private int _currentTileOffset;
		private bool _needToJumble;

		#region UnityLifeCycle
		void Awake()
		{
			int easyLen = EarlySegments.Length;
			int medLen = MedSegments.Length;

			_earlyTilesStorage = new WorldSegment[easyLen];
			_medTilesStorage = new WorldSegment[medLen];

			_currentTiles = new WorldSegment[easyLen + medLen];

			int tileIndex = 0;
			for (int i = 0; i != easyLen; i++)
			{
				_earlyTilesStorage[i] = Instantiate(EarlySegments[i]);
				_earlyTilesStorage[i].gameObject.SetActive(false);
				_currentTiles[tileIndex++] = _earlyTilesStorage[i];
			}

			for (int i = 0; i != medLen; i++)
			{
				_medTilesStorage[i] = Instantiate(MedSegments[i]);
				_medTilesStorage[i].gameObject.SetActive(false);
				_currentTiles[tileIndex++] = _medTilesStorage[i];
			}
		}

		public void OnEnable()
		{
			GameController.OnChangeSpeed += OnChangeSpeed;
		}

		public void OnDisable()
		{
			GameController.OnChangeSpeed -= OnChangeSpeed;
		}

		void OnChangeSpeed(float speed)
		{
			Speed = speed;
		}
		#endregion UnityLifeCycle

		public void StartDisplayingMedBuildings(GameController.DifficultySettings difficulty)
		{
			// Only stores the difficulty. It is used by PrePlot and by later picks; tiles already
			// on screen stay as they are.
			_difficulty = difficulty;
		}

		public void PrePlot()
		{
			_numberOfCurrentTiles = _currentTiles.Length;
			_needToJumble = false;
			jumbleSegments(_currentTiles);

			int count = 0;
			GameObject go;
			Vector3 localPos = Vector3.zero;
			for (int i = 0; i != _numberOfCurrentTiles; i++)
			{
				go = _currentTiles[i].gameObject;
				go.transform.localPosition = localPos;
				// After four tiles have been shown, the rest are hidden. Non-matching tiles are
				// also hidden and do not advance the position.
				if(count > 3)
				{
					go.SetActive(false);
					continue;
				}
				else
				{
					go.SetActive(_currentTiles[i].Difficulty == _difficulty);

					if (go.activeSelf)
					{
						localPos.z += PositionGap;
						LastSegment = go.transform;
						_lastSegment = _currentTiles[i];
						count++;
					}
				}
			}
		}

		public Vector3 GetExplosionPosition()
		{
			WorldSegment seg = null;

			// Picks the first active tile, in array order, whose world z is strictly between 15
			// and 50; Vector3.zero means no tile was found.
			foreach (WorldSegment s in _currentTiles)
			{
				if(s.gameObject.activeSelf)
				{
					Vector3 pos = s.transform.position;
					if (pos.z > 15f && pos.z < 50f)
					{
						seg = s;
						break;
					}
				}
			}

			if (seg != null)
			{
				return seg.ExplosionPositions[Random.Range(0, seg.ExplosionPositions.Length)].position;
			}
			else
			{
				return Vector3.zero;
			}
		}

		public void Mainloop()
		{
			float distanceInc = Speed * Time.deltaTime;

			foreach (WorldSegment s in _currentTiles)
			{
				if (s.gameObject.activeSelf)
				{
					Vector3 pos = s.transform.position;
					pos.z -= distanceInc;

					if (pos.z < -PositionGap)
					{
						// With PositionGap 30, a tile reaching z -31 is sent to -31 + 4 * 30 = 89,
						// one gap behind the farthest tile.
						pos.z += _visibleTiles * PositionGap;
						LastSegment = newSegment(pos);
						s.gameObject.SetActive(false);
					}

					s.transform.position = pos;
				}
			}

			if (_needToJumble)
			{
				_needToJumble = false;
				jumbleSegments(_currentTiles);
			}
		}

		private Transform newSegment(Vector3 pos)
		{
			WorldSegment t = _currentTiles[_currentTileOffset];

			for (int i = 0; i != _numberOfCurrentTiles; i++)
			{
				t = _currentTiles[_currentTileOffset];

				// Scans circularly from the saved offset for a hidden tile of the current
				// difficulty; passing the end of the array flags a reshuffle.
				if (!t.gameObject.activeSelf && t.Difficulty == _difficulty)
				{
					if (++_currentTileOffset == _numberOfCurrentTiles)
					{
						_currentTileOffset = 0;
						_needToJumble = true;
					}
					break;
				}

				if (++_currentTileOffset == _numberOfCurrentTiles)
				{
					_currentTileOffset = 0;
					_needToJumble = true;
				}
			}
			t.transform.position = pos;
			t.gameObject.SetActive(true);
			_lastSegment = t;

			return t.transform;
		}

		void jumbleSegments(WorldSegment[] obj)
		{
			int len = obj.Length;
			for (int i = 0; i < len; i++)
			{
				WorldSegment temp = obj[i];
				// Each slot swaps with a random slot anywhere in the array.
				int randomIndex = Random.Range(0, len);
				obj[i] = obj[randomIndex];
				obj[randomIndex] = temp;
			}
		}
	}
}
