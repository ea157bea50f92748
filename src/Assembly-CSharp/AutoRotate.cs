/*
 * Makes the screen follow the device between the two landscape orientations. It persists across
 * scene loads and checks the device every physics step.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
	public static AutoRotate mSelf;

	DeviceOrientation orientation;

	private void Awake()
	{
		mSelf = this;
	}

	private void Start()
	{
		DontDestroyOnLoad(gameObject);
		AdjustOrientation();
	}
 
	private void FixedUpdate()
	{
		if(orientation != Input.deviceOrientation)
		{
			AdjustOrientation();
		}
	}
 
	private void AdjustOrientation()
	{
		orientation = Input.deviceOrientation;
		// Other device orientations, such as portrait or face up, are recorded but leave the
		// screen orientation unchanged.
		switch(orientation)
		{
		case DeviceOrientation.LandscapeLeft :
			if(Screen.orientation != ScreenOrientation.LandscapeLeft)
			{
				Screen.orientation = ScreenOrientation.LandscapeLeft;
			}
			break;
		case DeviceOrientation.LandscapeRight :
			if(Screen.orientation != ScreenOrientation.LandscapeRight)
			{
				Screen.orientation = ScreenOrientation.LandscapeRight;
			}
			break;
		}
	}
}
