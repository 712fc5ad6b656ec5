// Stands in for the camera glitch image effect (CameraFilterArtifact): there is no rendering, so a distortion is printed.
using UnityEngine;

public class CameraFilterArtifact : MonoBehaviour
{
	public void ApplyDistortion()
	{
		Debug.Log("[CameraFilterArtifact] ApplyDistortion");
	}
}
