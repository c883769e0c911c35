/*
 * Sets the attached RawImage's background from the saved "language" preference, using bgloading01
 * for chinese and bgloading02 for english. Any other saved value leaves the texture as it was.
 */
using UnityEngine;

public class ChangeLoadingSprite : MonoBehaviour
{

	private Texture img1;
	private Texture img2;
	/// <summary>
	/// Both textures are loaded here so that Start only has to pick one of them.
	/// </summary>
	private void Awake()
	{
		img1 = Resources.Load ("Texture/UI/bgloading01") as Texture;
		img2 = Resources.Load ("Texture/UI/bgloading02") as Texture;
	}
	private void Start()
	{
        Debug.Log(PlayerPrefs.GetString("language", "chinese"));
        if (PlayerPrefs.GetString("language", "english") == "chinese")
        {
            GetComponent<UnityEngine.UI.RawImage>().texture = img1;
        }
		if (PlayerPrefs.GetString ("language", "english") == "english")
		{
			GetComponent<UnityEngine.UI.RawImage>().texture = img2;
		}

    }

	// Update is called once per frame
	void Update ()
	{
		
    }
}
