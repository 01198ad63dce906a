using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A horizontal strip of images (the ranking medals) that scrolls so the chosen one sits on the
/// center mark. The images are laid out from itemPrefab, one per sprite, in content.
/// </summary>
public class ScrollViewController : MonoBehaviour
{
	public Transform content;
	public GameObject center;
	public GameObject itemPrefab;
	// Distance between the centres of two items, in content's local units.
	public float itemSpacing = 300f;
	public float scrollDuration = 0.2f;

	[HideInInspector]
	public List<Image> imgs = new List<Image>();

	/// <summary>
	/// Replaces the items with one Image per sprite, in order, and shows the first on the center.
	/// </summary>
	public void SetListItem(List<Sprite> sprites)
	{
		foreach (Image img in imgs)
		{
			if (img)
			{
				Destroy(img.gameObject);
			}
		}
		imgs.Clear();

		for (int i = 0; i < sprites.Count; i++)
		{
			Image img = Instantiate(itemPrefab, content).GetComponent<Image>();
			img.sprite = sprites[i];
			img.transform.localPosition = new Vector3(i * itemSpacing, 0, 0);
			imgs.Add(img);
		}

		if (imgs.Count > 0)
		{
			content.position += center.transform.position - imgs[0].transform.position;
		}
	}

	/// <summary>
	/// Scrolls item number itemNumber (counted from 1, so imgs[itemNumber - 1]) onto the center.
	/// </summary>
	public void GotoItem(int itemNumber)
	{
		if (imgs.Count == 0)
		{
			return;
		}

		int index = Mathf.Clamp(itemNumber - 1, 0, imgs.Count - 1);
		content.DOKill();
		Vector3 offset = center.transform.position - imgs[index].transform.position;
		content.DOMove(content.position + offset, scrollDuration);
	}
}
