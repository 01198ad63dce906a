/*
 * Persistent counters kept in PlayerPrefs for total points, collected stars, and rotate, delete
 * and change-block items. Each counter has a getter defaulting to 0, a setter that overwrites, and
 * an adder that reads, sums and writes back. A negative amount therefore subtracts, and nothing
 * clamps the result.
 */
using UnityEngine;

public static class Statistics {
	public static int GetTotalPoint() {
		return PlayerPrefs.GetInt ("KEY_TOTAL_POINT", 0);
	}

	public static void SetTotalPoint(int value) {
		PlayerPrefs.SetInt ("KEY_TOTAL_POINT", value);
	}

	public static void AddTotalPoint(int value) {
		// Example: with 5 stored, AddTotalPoint(-2) reads 5 and writes 3.
		int current = Statistics.GetTotalPoint ();
		current += value;
		
		Statistics.SetTotalPoint (current);
	}

	public static int GetNumStarCollected() {
		return PlayerPrefs.GetInt ("KEY_NUM_STAR", 0);
	}
	
	public static void SetNumStarCollected(int value) {
		PlayerPrefs.SetInt ("KEY_NUM_STAR", value);
	}
	
	public static void AddNumStarCollected(int value) {
		int current = Statistics.GetNumStarCollected ();
		current += value;
		
		Statistics.SetNumStarCollected (current);
	}

	public static int GetNumRotate() {
		return PlayerPrefs.GetInt ("KEY_ITEM_NUM_ROTATE", 0);
	}
	
	public static void SetNumRotate(int value) {
		PlayerPrefs.SetInt ("KEY_ITEM_NUM_ROTATE", value);
	}
	
	public static void AddNumRotate(int value) {
		int current = Statistics.GetNumRotate ();
		current += value;
		
		Statistics.SetNumRotate (current);
	}

	public static int GetNumDelete() {
		return PlayerPrefs.GetInt ("KEY_ITEM_NUM_DELETE", 0);
	}
	
	public static void SetNumDelete(int value) {
		PlayerPrefs.SetInt ("KEY_ITEM_NUM_DELETE", value);
	}
	
	public static void AddNumDelete(int value) {
		int current = Statistics.GetNumDelete ();
		current += value;
		
		Statistics.SetNumDelete (current);
	}

	/// <summary>
	/// The change-block count lives under the key ending in SMALL; renaming that key would orphan
	/// values already saved.
	/// </summary>
	public static int GetNumChangeBlock() {
		return PlayerPrefs.GetInt ("KEY_ITEM_NUM_SMALL", 0);
	}
	
	public static void SetNumChangeBlock(int value) {
		PlayerPrefs.SetInt ("KEY_ITEM_NUM_SMALL", value);
	}
	
	public static void AddNumChangeBlock(int value) {
		int current = Statistics.GetNumChangeBlock ();
		current += value;
		
		Statistics.SetNumChangeBlock (current);
	}
}
