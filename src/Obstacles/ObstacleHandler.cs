/*
 * Streams obstacle segments toward the player in the same way WorldHandler streams scenery, and
 * also drives gameplay from them. Each placed segment requests coins and a letter position from
 * CoinHandler and warns ZombieHandler when all three lanes are blocked. Every 12 units travelled
 * calls GameController.IncDistance. A run starts with two empty segments followed by early
 * segments. After a difficulty change, segments of another difficulty leave the rotation as they
 * pass, and medium segments replace them. PrePlot needs GameController assigned first, and
 * Mainloop is called each frame.
 */
using System.Collections.Generic;
using UnityEngine;

using Collectables;
using Baddies;
using Data;

namespace Obstacles
{
	public class ObstacleHandler : MonoBehaviour
	{
		private int _visibleTiles = 4;

		[HideInInspector]
		public float Speed = 12f;

		private float _positionGap = 30f;

		#region Segments
		public Segment EmptySegment;
		private Segment[] _emptySegmentStorage;

		public Segment[] EasySegmentStorage;
		private Segment[] _earlySegmentStorage;

		public Segment[] MediumSegmentStorage;
		private Segment[] _medSegmentStorage;

		/// <summary>
		/// The next unused entry of _medSegmentStorage; each medium segment joins the rotation at
		/// most once per PrePlot.
		/// </summary>
		private int _medSegmentsOffset;

		private GameController.DifficultySettings _difficulty;

		private List<Segment> _currentSegments;
		private int _segmentOffset;
		private int _numberOfSegments;
		private bool _needToJumble;

		private float _distanceTraveled;
		#endregion Segments

		#region References
		[HideInInspector]
		public GameController GameController;
		private CoinHandler _coinHandler;
		private ZombieHandler _zombieHandler;
		#endregion References

		#region UnityLifeCycle
		void Awake()
		{
			int len = EasySegmentStorage.Length;
			_earlySegmentStorage = new Segment[len];
			for (int i = 0; i != len; i++)
			{
				_earlySegmentStorage[i] = Instantiate(EasySegmentStorage[i]);
				_earlySegmentStorage[i].gameObject.SetActive(false);
			}

			len = MediumSegmentStorage.Length;
			_medSegmentStorage = new Segment[len];
			for (int i = 0; i != len; i++)
			{
				_medSegmentStorage[i] = Instantiate(MediumSegmentStorage[i]);
				_medSegmentStorage[i].gameObject.SetActive(false);
			}

			len = 2;
			_emptySegmentStorage = new Segment[len];
			for (int i = 0; i != len; i++)
			{
				_emptySegmentStorage[i] = Instantiate(EmptySegment);
				_emptySegmentStorage[i].gameObject.SetActive(false);
			}
		}

		public void OnEnable()
		{
			GameController.OnChangeSpeed += OnChangeSpeed;
			GameController.OnDifficultyChanged += OnDifficultyChanged;
		}

		public void OnDisable()
		{
			GameController.OnChangeSpeed -= OnChangeSpeed;
			GameController.OnDifficultyChanged -= OnDifficultyChanged;
		}

		void OnChangeSpeed(float speed)
		{
			Speed = speed;
		}

		void OnDifficultyChanged(GameController.DifficultySettings difficulty)
		{
			_difficulty = difficulty;
		}

		#endregion UnityLifeCycle

		public void PrePlot()
		{
			_coinHandler = GameController.CoinHandler;
			_zombieHandler = GameController.ZombieHandler;

			_numberOfSegments = _earlySegmentStorage.Length;

			_currentSegments = new List<Segment>(_numberOfSegments);

			_segmentOffset = 0;
			_medSegmentsOffset = 0;


			#region SEGMENT_INIT_ORDER
			// The tutorial order reads indices 0 to 10, so a first play needs at least eleven
			// early segments.
			if (DataManager.Data.IsFirstPlay)
			{
				//	Tutorial order
				_currentSegments.Add(_earlySegmentStorage[3]);
				_currentSegments.Add(_earlySegmentStorage[0]);
				_currentSegments.Add(_earlySegmentStorage[8]);
				_currentSegments.Add(_earlySegmentStorage[5]);
				_currentSegments.Add(_earlySegmentStorage[10]);
				_currentSegments.Add(_earlySegmentStorage[9]);
				_currentSegments.Add(_earlySegmentStorage[7]);
				_currentSegments.Add(_earlySegmentStorage[2]);
				_currentSegments.Add(_earlySegmentStorage[1]);
				_currentSegments.Add(_earlySegmentStorage[6]);
				_currentSegments.Add(_earlySegmentStorage[4]);
			}
			else
			{
				for (int i = 0; i != _numberOfSegments; i++)
				{
					_currentSegments.Add(_earlySegmentStorage[i]);
				}
				jumbleObstacles(_currentSegments);
			}
			#endregion SEGMENT_INIT_ORDER
			_numberOfSegments = _currentSegments.Count;

			Vector3 startPos = new Vector3(0f, 0f, 5f);

			// The empty segments go at z 5 and 35, and the two real start segments at 65 and 95;
			// _segmentOffset is left at 2.
			for (int i = 0; i != 2; i++)
			{
				Segment s = _emptySegmentStorage[i];
				s.gameObject.SetActive(true);
				s.transform.localPosition = startPos;
				startPos.z += _positionGap;
			}

			int startTiles = _visibleTiles - 2;

			for (int i = 0; i != startTiles; i++)
			{
				Segment s = _currentSegments[_segmentOffset++];
				s.gameObject.SetActive(true);
				s.transform.localPosition = startPos;
				_coinHandler.RequestCoins(s.CoinPattern, s.transform);
				startPos.z += _positionGap;
			}

			_distanceTraveled = 0f;
		}

		public void Reset()
		{
			// Finds the two active rotation segments with the lowest z, removes their coins and
			// hides them, and moves the blank segments into their places. If only one segment is
			// active, t2 stays equal to t1.
			Transform t1 = _currentSegments[0].transform;
			Transform t2 = t1;

			float z = Mathf.Infinity;

			for (int i = 0; i != _numberOfSegments; i++)
			{
				Transform t = _currentSegments[i].transform;

				if(t.gameObject.activeSelf)
				{
					if (t.position.z < z)
					{
						z = t.position.z;
						t1 = t;
					}
				}
			}

			z = Mathf.Infinity;

			for (int i = 0; i != _numberOfSegments; i++)
			{
				Transform t = _currentSegments[i].transform;

				if (t.gameObject.activeSelf && t.position.z < z && t != t1)
				{
					z = t.position.z;
					t2 = t;
				}
			}

			_coinHandler.RemoveCoinsFromSegment(t1);
			_coinHandler.RemoveCoinsFromSegment(t2);

			t1.gameObject.SetActive(false);
			t2.gameObject.SetActive(false);

			Component c1 = _emptySegmentStorage[0];
			c1.transform.position = t1.position;
			c1.gameObject.SetActive(true);

			Component c2 = _emptySegmentStorage[1];
			c2.transform.position = t2.position;
			c2.gameObject.SetActive(true);

			_distanceTraveled = 0f;
		}

		public void Mainloop()
		{
			float distanceInc = Speed * Time.deltaTime;

			_distanceTraveled += distanceInc;
			// The remainder is kept, so travelling 12.5 units calls IncDistance once and carries
			// 0.5 forward.
			if (_distanceTraveled >= 12f)
			{
				_distanceTraveled -= 12f;
				GameController.IncDistance();
			}

			bool changeSegments = false;
			Segment lastActiveSegment = null;

			foreach (Segment s in _currentSegments)
			{
				if (s.gameObject.activeSelf)
				{
					Vector3 pos = s.transform.position;
					pos.z -= distanceInc;

					if (pos.z < -_positionGap)
					{
						// With a gap of 30, a segment at -31 moves to 89. newSegment places its
						// replacement there before this segment is hidden.
						pos.z += _visibleTiles * _positionGap;
						newSegment(pos);

						// Only the last segment to pass in this frame is checked for removal.
						lastActiveSegment = s;
						changeSegments = true;
						s.gameObject.SetActive(false);
					}

					s.transform.position = pos;
				}
			}

			if (changeSegments)
			{
				// Runs after the loop because RemoveAt changes the list, which a running foreach
				// over it does not allow.
				removeSegment(lastActiveSegment);
			}

			foreach (Segment s in _emptySegmentStorage)
			{
				if (s.gameObject.activeSelf)
				{
					Vector3 pos = s.transform.position;
					pos.z -= distanceInc;

					if (pos.z < -_positionGap)
					{
						pos.z += _visibleTiles * _positionGap;
						// Blank segments are replaced by real ones and stay hidden until the next
						// Reset.
						newSegment(pos);
						s.gameObject.SetActive(false);
					}

					s.transform.position = pos;
				}
			}

			if (_needToJumble)
			{
				jumbleObstacles(_currentSegments);
			}
		}

		private void removeSegment(Segment segment)
		{
			// Segments that match the current difficulty stay. Others leave the rotation; under
			// Medium, each removal adds the next medium segment until none remain, and under any
			// other setting nothing is added.
			if (segment.Difficulty != _difficulty)
			{
				for (int i = 0; i != _numberOfSegments; i++)
				{
					if (segment == _currentSegments[i])
					{
						_currentSegments.RemoveAt(i);
						break;
					}
				}

				if (_difficulty == GameController.DifficultySettings.Medium && _medSegmentsOffset < _medSegmentStorage.Length)
				{
					_currentSegments.Add(_medSegmentStorage[_medSegmentsOffset]);
					_medSegmentsOffset++;
				}

				_numberOfSegments = _currentSegments.Count;
			}
		}

		private void newSegment(Vector3 pos)
		{
			// The list may have shrunk since the last call, so the offset is wrapped first.
			if (_segmentOffset >= _numberOfSegments)
			{
				_segmentOffset = 0;
			}

			Segment s = _currentSegments[_segmentOffset];

			for (int i = 0; i != _numberOfSegments; i++)
			{
				s = _currentSegments[_segmentOffset];

				// Scans circularly for a hidden segment; passing the end of the list flags a
				// reshuffle at the end of Mainloop.
				if (!s.gameObject.activeSelf)
				{
					if (++_segmentOffset == _numberOfSegments)
					{
						_segmentOffset = 0;
						_needToJumble = true;
					}
					break;
				}

				if (++_segmentOffset == _numberOfSegments)
				{
					_segmentOffset = 0;
					_needToJumble = true;
				}
			}
			s.transform.position = pos;
			s.gameObject.SetActive(true);

			bool[,] blocks = s.BlockedLanes;

			if(blocks[0, 0] && blocks[1, 0] && blocks[2, 0])
			{
				_zombieHandler.AllLanesBlocked();
			}

			_coinHandler.RequestCoins(s.CoinPattern, s.transform);

			bool[,] letterBools = s.LetterPositionX;
			if (letterBools[0, 0] || letterBools[1, 0] || letterBools[2, 0])
			{
				int lane = 0;
				// Lane 1 takes priority over lane 2, and lane 0 is used only when neither is set.
				// If lanes 0 and 2 are both set, the letter goes in lane 2.
				if (letterBools[1, 0])
				{
					lane = 1;
				}
				else if (letterBools[2, 0])
				{
					lane = 2;
				}

				_coinHandler.SetLetterPositions(lane, s.LetterPosition.position.z, s.transform);
			}
		}


		void jumbleObstacles(List<Segment> obj)
		{
			int len = obj.Count;
			for (int i = 0; i < len; i++)
			{
				Segment temp = obj[i];
				int randomIndex = Random.Range(0, len);
				obj[i] = obj[randomIndex];
				obj[randomIndex] = temp;
			}

			// Clearing the flag here also covers the call from PrePlot.
			_needToJumble = false;
		}
	}
}
