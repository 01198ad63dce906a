/*
 * At Start, copies the inspector row arrays into an nRow by nCol grid, taking entry [i, j] from
 * row i, element j. An nRow above 3, or a row shorter than nCol, throws IndexOutOfRangeException.
 */
using UnityEngine;

public class TutorialBlock : MonoBehaviour {

    public GameObject[,] matrix;
    public int nRow = 1, nCol = 1;
    public GameObject[] row0, row1, row2;
    // Use this for initialization
    void Start () {
        GameObject[][] rows = {row0, row1, row2};
        matrix = new GameObject[nRow, nCol];
        for (int i = 0; i < matrix.GetLength(0); i++)
        {
            for (int j = 0; j < matrix.GetLength(1); j++)
            {
                matrix[i, j] = rows[i][j];
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
