/*
 * Sets a 720×1280 windowed portrait resolution once, on Start.
 */
using UnityEngine;

public class ScreenSetup : MonoBehaviour
{
	private void Start ()
	{
		Screen.SetResolution( 720, 1280, FullScreenMode.Windowed );
	}
}
