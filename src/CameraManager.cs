using UnityEngine;

namespace SolleLor {
/// <summary>
/// Persistent singleton holding the camera that every scene's canvases render with.
/// </summary>
public class CameraManager : MonoBehaviour {

	public Camera mainCamera;

	public static CameraManager Instance { get { return instance; } }

	public Camera MainCamera { get { return mainCamera; } }

	private static CameraManager instance;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else if (instance != this)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}
}

} // namespace SolleLor
