/*
 * Places coin patterns onto track segments from a fixed pool of 64 coins, spins and bobs every
 * active coin each frame, and disposes of coins whose world z falls below -4. Collecting a coin
 * frees its slot, claims one of sixteen short-lived CollectedCoin effects and raises the pitch of
 * the collection sound across a streak. The same Update also runs the collectable letter cycle,
 * using a countdown that ticks only while no letter is out and an offset into a shuffled set of
 * six letters. Awake leaves the component disabled until GameStarted.
 */
using Data;
using UnityEngine;

namespace Collectables
{
    public class CoinHandler : MonoBehaviour
    {
        public Coin CoinRef;
        public CollectedCoin CollectedCoinRef;

        public float[] LanePositions;
        public float[] VerticalPositions;

        public CoinData_SO[] CoinPatterns;
        private int _patternOffset;
        private int _patternWidth;
        private int _patternHeight;

        public AnimationCurve VerticalMovement;

        private float _pitch;
        private float _pitchCnt;

        [HideInInspector] public float RotateSpeed = 320;
        private int _numberOfCoins = 64;
        private int _numberOfCollectedCoins = 16;

        private Coin[] _coinPool;
        /// <summary>
        /// A value of -1 marks a coin in use; a free slot holds its own index.
        /// </summary>
        private int[] _coinOffsets;
        private CollectedCoin[] _collectedCoinPool;
        private int[] _collectedCoinOffsets;

        public enum LetterTypes { Z,O,M,B,I,E}
        [Header("Collectable Letters")]
        public Letter[] Letters;
        /// <summary>
        /// The letter currently out on the track, or null if there is none.
        /// </summary>
        public Letter _currentLetter;
        private int _letterOffset;
        private int _numberOfCollectedLetters;
        private bool _letterSet;
        /// <summary>
        /// Seconds left before a letter may be placed; it only counts down while no letter is set.
        /// </summary>
        public float _triggerLetterTime;
        private AudioSource _letterCollectedSFX;

        [HideInInspector] public GameController GameController;

        private void Awake()
        {
            _coinPool = new Coin[_numberOfCoins];
            _coinOffsets = new int[_numberOfCoins];
            for (int i = 0; i != _numberOfCoins; i++)
            {
                GameObject obj = Instantiate(CoinRef.gameObject);
                obj.hideFlags = HideFlags.HideAndDontSave;
                obj.SetActive(false);
                var coin = obj.GetComponent<Coin>();
                coin.id = i;
                coin.Owner = this;
                _coinPool[i] = coin;
                _coinOffsets[i] = i;
            }
            Destroy(CoinRef.gameObject);

            //collected coins
            _collectedCoinPool = new CollectedCoin[_numberOfCollectedCoins];
            _collectedCoinOffsets = new int[_numberOfCollectedCoins];
            for (int i = 0; i != _numberOfCollectedCoins; i++)
            {
                GameObject obj = Instantiate(CollectedCoinRef.gameObject);
                    obj.hideFlags = HideFlags.HideAndDontSave;
                    obj.SetActive(false);
                var coin = obj.GetComponent<CollectedCoin>();
                coin.id = i;
                coin.Owner = this;
                coin.PreInit();
                _collectedCoinPool[i] = coin;
                _collectedCoinOffsets[i] = i;
            }
            Destroy(CollectedCoinRef.gameObject);

            // Every pattern in CoinPatterns is read with these bounds, so each must be at least as
            // large as the first one, and the array must not be empty.
            _patternWidth = CoinPatterns[0].Positions.GetUpperBound(0) + 1; //lanes ( 3 )
            _patternHeight = CoinPatterns[0].Positions.GetUpperBound(1) + 1; //spaces ( 10 )

            //letters
            foreach (var letter in Letters)
            {
                letter.Owner = this;
                letter.gameObject.SetActive(false);
            }
            jumbleLetters(Letters);
            _letterOffset = 0;
            _numberOfCollectedLetters = 0;
            _letterSet = false;
            _letterCollectedSFX = GetComponent<AudioSource>();

            this.enabled = false;
        }

        #region Events

        public void RequestCoins(CoinData_SO coinData, Transform segment)
        {
            // Rows are laid out 3 units apart along local z, starting at -10, so row 0 sits at -10
            // and row 9 at 17. Each set cell takes LanePositions[x] as its x and the pattern's
            // vertical value as its y. If the pool runs dry, the cell is skipped.
            float zPos = -10;
            var positions = coinData.Positions;
            var verticalPositions = coinData.VerticalPositions;
            for (int z = 0; z < _patternHeight; z++)
            {
                for (int x = 0; x < _patternWidth; x++)
                {
                    if(positions[x,z])
                    {
                        var coin = getCoinFromPool();
                        if (coin != null)
                        {
                            Vector3 newPos = new Vector3(LanePositions[x], verticalPositions[x, z], zPos);
                            coin.Init(newPos, segment);
                        }
                    }
                }
                zPos += 3f;
            }
        }

        public void GameStarted()
        {
            this.enabled = true;
            // The pitch streak and letter state reset for each run, and the first letter can
            // appear once the 5 s countdown has passed.
            _pitch = 1f;
            _pitchCnt = 0f;

            _currentLetter = null;
            _triggerLetterTime = 5f;
        }

        private void Update()
        {
            float delta = Time.deltaTime;
            float rotDelta = RotateSpeed * delta;
            Coin coin;
            Transform tf;
            Vector3 pos;
            for (int i = 0; i != _numberOfCoins; i++)
            {
                if (_coinOffsets[i] == -1)
                {
                    coin = _coinPool[i];
                    tf = coin.transform;
                    pos = tf.position;

                    // Coins are retired by world position, so each one leaves once its segment has
                    // carried it past z -4.
                    if (pos.z < -4f)
                    {
                        coin.Dispose();
                    }
                    else
                    {
                        tf.Rotate(0, rotDelta, 0);
                        if (coin.IsMovingVertically)
                        {
                            // The curve is sampled at the current offset before the offset
                            // advances, so each bob starts from the curve's value at 0.
                            float yOffset = VerticalMovement.Evaluate(coin.VerticalOffset);
                            pos.y = coin.DefaultYPos + yOffset;
                            tf.position = pos;

                            coin.IncVerticalOffset(delta);
                        }
                    }
                }
            }

            // Each collection refills _pitchCnt to 0.5 s. Once half a second passes with no
            // collection, a streak that lifted the pitch above 1.6 triggers the voice line, and
            // the pitch drops back to 1.
            _pitchCnt -= delta;
            if(_pitchCnt <= 0)
            {
                if(_pitch > 1.6f)
                {
                    VOHandler.Instance.PlayAwesome();
                }

                _pitch = 1;
            }


            if (_letterSet)
            {
                // A letter that passes z -4 uncollected is removed and the countdown restarts at 5
                // s. _letterOffset is unchanged, so the same letter is offered next.
                if (_currentLetter.transform.position.z < -4)
                {
                    _currentLetter.Dispose();
                    _currentLetter = null;
                    _letterSet = false;
                    _triggerLetterTime = 5f;
                }
                else
                {
                    _currentLetter.Rotate(delta);
                }
            }
            else
            {
                _triggerLetterTime -= delta;
            }

        }

        public void ReturnToPool(int id)
        {
            _coinOffsets[id] = id;
        }

        /// <summary>
        /// Disposes of the coins still parented under the segment. Any outstanding letter is also
        /// removed, and the next one is delayed by 10 s.
        /// </summary>
        public void RemoveCoinsFromSegment(Transform segment)
        {
            var activeCoins = segment.GetComponentsInChildren<Coin>();
            int num = activeCoins.Length;
            for (int i = 0; i != num; i++)
            {
                activeCoins[i].Dispose();
            }

            if(_currentLetter != null)
            {
                _currentLetter.Dispose();
                _currentLetter = null;
                _triggerLetterTime = 10;
                _letterSet = false;
            }
        }

        /// <summary>
        /// Called with a candidate spot, but it only places a letter once the countdown has gone
        /// negative.
        /// </summary>
        public void SetLetterPositions(int lane, float zPos, Transform segment)
        {
            if (_triggerLetterTime < 0f)
            {
                TriggerLetter(lane, zPos, segment);
            }
        }

        public void LetterCollected()
        {
            _letterSet = false;
            // The sixth collection completes the set: the order is reshuffled, the offset starts
            // again from 0, and the next letter is held back 45 s. The HUD reads _currentLetter
            // before it is cleared.
            if (++_numberOfCollectedLetters == 6)
            {
                jumbleLetters(Letters);
                _letterOffset = 0;
                _numberOfCollectedLetters = 0;
                _triggerLetterTime = 45f;
                GameController.HUD.AllLetterUnlocked(_currentLetter.LetterType);
            }
            else
            {
                _letterOffset++;
                GameController.HUD.LetterUnlocked(_currentLetter.LetterType);
            }
            _currentLetter = null;
            _letterCollectedSFX.Play();
            VOHandler.Instance.PlayAwesome();
        }

        public void Collected(int id, Vector3 pos)
        {
            // The coin has already deactivated itself, so marking its slot free here is all the
            // pooling it needs.
            _coinOffsets[id] = id;
            GameController.CoinCollected();

            //Sounds
            _pitchCnt = .5f;
            // The pitch climbs by 0.1 per collection from 1 and stops rising once it reaches 2.
            if(_pitch < 2f)
            {
                _pitch += .1f;
            }
            var coin = getCollectedCoinFromPool();
            if (coin != null)
            {
                coin.Init(pos, _pitch);
            }
        }
        #endregion

        #region Coin Pooling
        public void ReturnCollectedCoinToPool(int id)
        {
            _collectedCoinOffsets[id] = id;
        }

        private Coin getCoinFromPool()
        {

            for (int i = 0; i != _numberOfCoins; i++)
            {
                if (_coinOffsets[i] != -1)
                {
                    _coinOffsets[i] = -1;
                    return _coinPool[i];
                }
            }
            return null;
        }

        private CollectedCoin getCollectedCoinFromPool()
        {
            for (int i = 0; i != _numberOfCollectedCoins; i++)
            {
                if (_collectedCoinOffsets[i] != -1)
                {
                    _collectedCoinOffsets[i] = -1;
                    return _collectedCoinPool[i];
                }
            }
            return null;
        }
        #endregion

        #region Letters
        private void TriggerLetter(int lane, float zPos, Transform segment)
        {
            _currentLetter = Letters[_letterOffset];
            _letterSet = true;
            // Letters are placed at world y -1 in the given lane.
            Vector3 pos = new Vector3(LanePositions[lane], -1, zPos);
            _currentLetter.Init(pos, segment);

            // The countdown that runs after this letter is collected grows with progress: offset 0
            // gives 0 s and offset 2 gives 10 s. A missed letter or a completed set overwrites it.
            _triggerLetterTime = 5 * _letterOffset;
        }

        /// <summary>
        /// Swaps each entry with a randomly chosen index across the whole array.
        /// </summary>
        private void jumbleLetters(Letter[] obj)
        {
            for(int i = 0, size = obj.Length; i < size; i++)
            {
                var temp = obj[i];
                int rand = Random.Range(0, size);
                obj[i] = obj[rand];
                obj[rand] = temp;
            }
        }
        #endregion
    }
}
