using UnityEngine;
using TMPro;

public class FPSCounter : MonoBehaviour {

	public float updateInterval = 0.1F;
	public TextMeshProUGUI FPSText;

	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval

	void Start()
	{
		timeleft = updateInterval;  
	}

	public void visible(bool isVisible = true)
	{
		gameObject.SetActive(isVisible);
		enabled = isVisible;
	}

	public void toggle()
	{
		enabled = !enabled;
		gameObject.SetActive(enabled);
	}

	void Update()
	{
		timeleft -= Time.unscaledDeltaTime;
		// 1/unscaledDeltaTime per frame, so a paused game (time scale 0) still counts; averaged
		// over the interval, e.g. 6 frames at 1/60 s show 60 FPS.
		accum += 1f/Time.unscaledDeltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			// display without fractional digits (f0 format)
			float fps = accum/frames;
			FPSText.text = System.String.Format("{0:F0} FPS",fps);
				
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
}
