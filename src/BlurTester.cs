/*
 * Uses the inspector flag to drive a full-screen blur: turning test on starts the capture-and-blur
 * coroutine once, and turning it off animates the blur out.
 */
using UnityEngine;

public class BlurTester : MonoBehaviour {

	public GameObject[] objectsToHide;


	private FullScreenBlur blur;

	public bool test;
	private bool internalTest;

	void Awake()
	{
		blur = GetComponent<FullScreenBlur>();
	}

	void Update()
	{
		if(test && !internalTest)
		{
			StartCoroutine(blur.CaptureAndBlurBackground(true, false));
			foreach(GameObject g in objectsToHide)
			{
			}
			internalTest = true;
		}

		if(!test && internalTest)
		{
			blur.AnimateOut();
			internalTest = false;
		}
	}


}
