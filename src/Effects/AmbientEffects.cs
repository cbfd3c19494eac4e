/*
 * Shifts the skybox tint and light colour toward their burning colours and starts each particle
 * effect in turn as the reported distance reaches an entry of Distances.
 */
using UnityEngine;

namespace Effects
{
	public class AmbientEffects : MonoBehaviour
	{
		public ParticleSystem Embers;
		public ParticleSystem Smoke1;
		public ParticleSystem Smoke2;
		public ParticleSystem Smoke3;

		public int[] Distances;
		private int _distanceOffset;

		private ParticleSystem[] _effectsTable;

		public Color DefaultSkyBox;
		public Color BurningSkyBox;

		[Header("Light")]
		public Light Light;
		public Color DefaultLightColour;
		public Color BurningLightColour;

		private bool _allComplete;

		private float _skyLerp;

		void Start()
		{
			_effectsTable = new ParticleSystem[4];
			_effectsTable[0] = Smoke3;
			_effectsTable[1] = Smoke1;
			_effectsTable[2] = Smoke2;
			_effectsTable[3] = Embers;
		}

		public void TestForTrigger(int distance)
		{
			if (_allComplete)
			{
				return;
			}
			
			// Each call adds 0.01, so after 100 calls the colours are fully burning. After all
			// distances have fired, the early return freezes the colours.
			_skyLerp += .01f;
			if(_skyLerp > 1f)
			{
				_skyLerp = 1f;
			}
			RenderSettings.skybox.SetColor("_Tint", Color.Lerp(DefaultSkyBox, BurningSkyBox, _skyLerp));
			Light.color = Color.Lerp(DefaultLightColour, BurningLightColour, _skyLerp);

			// Only an exact match with the next pending entry fires. Distances must therefore be
			// ascending and at most four long; its entries map in order to Smoke3, Smoke1, Smoke2
			// and Embers.
			if (distance == Distances[_distanceOffset])
			{
				_effectsTable[_distanceOffset].Play(true);

				_distanceOffset++;

				if(_distanceOffset == Distances.Length)
				{
					_allComplete = true;
				}
			}
		}

		void OnDestroy()
		{
			// The skybox material is shared through RenderSettings, so its tint is restored on
			// destroy.
			RenderSettings.skybox.SetColor("_Tint", DefaultSkyBox);
		}
	}
}
