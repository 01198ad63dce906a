/*
 * Holds the image used to display a combo message.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboMessage : MonoBehaviour
{
	public Image imgMessage;
	
	public ComboMessage()
	{
		
	}
}
