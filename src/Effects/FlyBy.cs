/*
 * Flies the object forward from StartPos while its sound plays. Awake keeps Update off until Init,
 * and the object hides itself when the clip ends, so the clip length sets the flight time.
 */
using UnityEngine;

namespace Effects
{
	public class FlyBy : MonoBehaviour
	{
		public float Speed = 4f;

		public Vector3 StartPos = new Vector3(-1.68f, 3.74f, -7.06f);

		public AudioSource SFX;

		#region UnityLifeCycle
		void Awake()
		{
			enabled = false;
		}

		public void Init()
		{
			transform.position = StartPos;
			gameObject.SetActive(true);
			enabled = true;
			SFX.Play();
		}

		void Update()
		{
			transform.position += transform.forward * Speed * Time.deltaTime;

			if(!SFX.isPlaying)
			{
				gameObject.SetActive(false);
			}
		}
		#endregion UnityLifeCycle
	}
}
