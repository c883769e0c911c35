/*
 * Keeps its GameObject across scene loads, starts AppFacade in Start, quits on Android while
 * Escape is held, and exposes the serialized resource URL read-only.
 */
using UnityEngine;

public class GameMain : MonoBehaviour {
	[SerializeField]
	string m_ResURL = string.Empty;

	void Awake() {
		DontDestroyOnLoad (gameObject);
	}
	
	void Start() {
		AppFacade.Instance.StartUp ();
	}

	void Update() {
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKey (KeyCode.Escape)) {
				Application.Quit ();
			}
		}
	}

	void OnApplicationPause() {
	}

	public string ResURL  {
		get { 
			return m_ResURL;
		}
	}
}
