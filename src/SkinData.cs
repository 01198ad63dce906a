/*
 * Skin settings whose constructors ignore their arguments.
 */
using UnityEngine;

public class SkinData {
	Sprite bgrSprite;
	Sprite blockSprite;
	public bool isHaveBgrColor = false;

	static Sprite tileSpritePrefab;
	static Sprite tileSpriteBgrPrefab;

	public SkinData(string blockNameVal){

	}

	public SkinData(string blockNameVal, string blockDayNameVal, 
				string bgrNameVal, string bgrDayNameVal){

	}

	public Color GetBgrColor(){
		// Light grey in day mode, dark grey otherwise; white whenever isHaveBgrColor is false.
		if (isHaveBgrColor) {
			if (ThemeModeController.IsDayMode ()) {
				return Utilities.hexToColor("#DADADA");
			} else {
				return Utilities.hexToColor("#444444");
			}
		}
		return Color.white;
	}
}
