/*
 * Static tutorial content: four step descriptions, praise lines, and for each of the four
 * tutorials the board positions to highlight as hints.
 */
using UnityEngine;

public static class TutorialData {

	public static string[] listTutorialDescriptions = new string[]{
		"Fill a horizontal line and see what happen!",
		"Now, make vertical lines to clear!",
		"Use item to make block smaller.",
		"Use item to rotate block."
	};
	/// <summary>
	/// Short praise strings shown as a set of three.
	/// </summary>
	public static string[] praises = new string[]{
		"Good job!", "Bravo!", "Well done!"
	};

	//tut 1 : horizontal
	public static Vector2[] listHintPosTut1 = new Vector2[]{
		new Vector2(4, 4),
		new Vector2(4, 5)
	};

	//tut 2: vertical
	public static Vector2[] listHintPosTut2 = new Vector2[]{
		new Vector2(4, 3),
		new Vector2(4, 4),
		new Vector2(4, 5)
	};

	//tut 3: small blocks
	public static Vector2[] listHintPosTut3 = new Vector2[]{
		new Vector2(3, 3),
		new Vector2(4, 3),
		new Vector2(4, 4)
	};

	//tut 4: rotate block
	public static Vector2[] listHintPosTut4 = new Vector2[]{
		new Vector2(4, 4)
	};
}
