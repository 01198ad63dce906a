using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// An image downloaded from a URL (the icon of a game on the more-games panel) into the RawImage
/// on this object.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class WWWImage : MonoBehaviour
{
	// The store id of the game the image belongs to.
	public string appID;
	public string url;

	public void LoadUrl()
	{
		StartCoroutine(Download());
	}

	IEnumerator Download()
	{
		UnityWebRequest www = UnityWebRequest.Get(url);
		yield return www.SendWebRequest();

		if (www.isNetworkError || www.isHttpError)
		{
			Utilities.Log("WWWImage " + appID + ": " + www.error);
			yield break;
		}

		Texture2D texture = new Texture2D(2, 2);
		if (texture.LoadImage(www.downloadHandler.data))
		{
			GetComponent<RawImage>().texture = texture;
		}
	}
}
