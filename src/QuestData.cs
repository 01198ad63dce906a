/*
 * Tracks in PlayerPrefs how far the player has come through ten per-shape level ladders, and turns
 * that state into progress figures, next targets and random block choices. Each levelDataBlockN
 * table lists ascending milestone levels. Reaching the k-th one stores k under
 * KEY_LIMIT_STAR_COUNT_SHAPE followed by N. CheckUnlockNewBlock writes that key and also shows an
 * interstitial and a completion panel, while CheckUnlockQuestLevel only writes the key. The
 * getters read the count back by a zero-based shape index equal to N minus 1, and
 * GetRandomBlockIndexQuest1 uses the same counts to pick which shape and star-count pairs it may
 * return.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public static class QuestData{

    public enum Quest : int
    {
        Quest1 = 0,
        Quest2 = 1,
        Quest3 = 2,
    }

    public enum QuestType : int
    {
        Point = 0,
        Star = 1,
        RotateBlock = 2,
        ChangeBlock = 3,
        DeleteBlock = 4,
        Level = 5
    }

    /// <summary>
    /// Milestone levels for shape index 0, key suffix "1". Reaching entry k (zero-based) stores k +
    /// 1, so a table's length is the highest count that shape can store. Every value is unique
    /// across all ten tables and is repeated as a hard-coded case in CheckUnlockNewBlock, so a
    /// level belongs to at most one ladder. Editing a value means editing that case as well.
    /// </summary>
    public static int[] levelDataBlock1 = { 30 };
    public static int[] levelDataBlock2 = { 25, 82 };
    public static int[] levelDataBlock3 = { 18, 70, 190 };
    public static int[] levelDataBlock4 = { 14, 58, 114, 220 };
    public static int[] levelDataBlock5 = { 10, 46, 100, 142, 245 };
    public static int[] levelDataBlock6 = { 20, 76, 180 };
    public static int[] levelDataBlock7 = { 8, 40, 94, 135, 260 };
    /// <summary>
    /// Shape index 7 has the longest ladder, nine milestones, so its stored count runs from 0 to 9.
    /// GetQuestProgress divides by the gap between adjacent entries (for example 156 - 149 = 7), so
    /// adjacent entries in any table must differ.
    /// </summary>
    public static int[] levelDataBlock8 = { 5, 35, 88, 128, 149, 156, 163, 170, 300 };
    public static int[] levelDataBlock9 = { 16, 64, 121, 200 };
    public static int[] levelDataBlock10 = { 12, 52, 107, 230 };
    /// <summary>
    /// Cap per shape in shape-index order; each entry equals the length of the matching
    /// levelDataBlock table. IsAllQuest1Unlocked compares against it and GetRandomBlockIndexQuest1
    /// uses it as the upper star bound. GetLimitStarToReach hard-codes the same caps in its switch,
    /// so the two must change together.
    /// </summary>
    public static int[] listQuest1LimitStar = { 1, 2, 3, 4, 5, 3, 5, 9, 4, 4 };

    
    public static int quest1NumOfTimeToWatchAds = 1;
    public static int quest2NumOfTimeToWatchAds = 2;
    public static int quest3NumOfTimeToWatchAds = 5;

    public static int quest1TimeToNextQuest = 10800; //3h


    public static int quest2TimeToNextQuest = 10800; //3h


    public static int quest3TimeToNextQuest = 10800; //3h


    public static int[] quest2Points = { 500, 750, 1000, 1500, 2000, 3000, 5000, 7000, 10000, 15000, 20000, 30000, 50000, 70000, 1000000 };
    public static int[] quest2Stars = { 100, 300, 500, 1000, 1500, 3000, 5000, 10000, 15000 };
    public static int[] quest2Rotate = { 50, 100, 300 };
    public static int[] quest2Delete = { 50, 100, 300 };
    public static int[] quest2ChangeBlock = { 50, 100, 300, 500, 1000 };
    /// <summary>
    /// Thirty-five entries, the same count held in numOfQuest2 below, so the two agree as given.
    /// </summary>
    public static int[] quest2StarCount = { 2, 4, 6, 2, 4, 6, 2, 4, 6, 2, 3, 5, 2, 3, 5, 2, 3, 5, 2, 3, 5, 2, 3, 5, 2, 3, 4, 2, 3, 4, 1, 2, 3, 1, 2 };
    public static int numOfQuest2 = 35;

    /// <summary>
    /// Records the milestone reached at this level, then shows the interstitial and panel. Each
    /// case is one levelDataBlock entry: the key suffix is the table number, shapeIdx is that
    /// number minus 1, and limitStarCount is the entry's position plus 1. Example: level 82 is the
    /// second entry of levelDataBlock2, so suffix "2" gets 2, shapeIdx is 1 and limitStarCount is
    /// 2. A level found in no table leaves both values at 0 and writes nothing.
    /// </summary>
    public static void CheckUnlockNewBlock(int level, System.Action action = null)
    {
        // With the quest feature off, the method returns before any write, so no key changes and
        // no interstitial comes from this call.
        if (VersionConfig.QUEST == false)
            return;


        // Both stay 0 when the level matches no case, and a limitStarCount of 0 is what later
        // selects the plain interstitial branch.
        int shapeIdx = 0;
        int limitStarCount = 0;
        Utilities.Log("CheckUnlockNewBlock: " + level);
        switch (level)
        {
            // Cases are grouped by table, not sorted by level. Within each group the stored count
            // climbs 1, 2, 3 in step with the table order.
            case 30:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "1", 1);
                shapeIdx = 0;
                limitStarCount = 1;
                break;
            case 25:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "2", 1);
                shapeIdx = 1;
                limitStarCount = 1;
                break;
            case 82:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "2", 2);
                shapeIdx = 1;
                limitStarCount = 2;
                break;
            case 18:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "3", 1);
                shapeIdx = 2;
                limitStarCount = 1;
                break;
            case 70:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "3", 2);
                shapeIdx = 2;
                limitStarCount = 2;
                break;
            case 190:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "3", 3);
                shapeIdx = 2;
                limitStarCount = 3;
                break;
            case 14:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "4", 1);
                shapeIdx = 3;
                limitStarCount = 1;
                break;
            case 58:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "4", 2);
                shapeIdx = 3;
                limitStarCount = 2;
                break;
            case 114:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "4", 3);
                shapeIdx = 3;
                limitStarCount = 3;
                break;
            case 220:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "4", 4);
                shapeIdx = 3;
                limitStarCount = 4;
                break;
            case 10:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "5", 1);
                shapeIdx = 4;
                limitStarCount = 1;
                break;
            case 46:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "5", 2);
                shapeIdx = 4;
                limitStarCount = 2;
                break;
            case 100:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "5", 3);
                shapeIdx = 4;
                limitStarCount = 3;
                break;
            case 142:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "5", 4);
                shapeIdx = 4;
                limitStarCount = 4;
                break;
            case 245:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "5", 5);
                shapeIdx = 4;
                limitStarCount = 5;
                break;
            case 20:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "6", 1);
                shapeIdx = 5;
                limitStarCount = 1;
                break;
            case 76:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "6", 2);
                shapeIdx = 5;
                limitStarCount = 2;
                break;
            case 180:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "6", 3);
                shapeIdx = 5;
                limitStarCount = 3;
                break;
            case 8:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "7", 1);
                shapeIdx = 6;
                limitStarCount = 1;
                break;
            case 40:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "7", 2);
                shapeIdx = 6;
                limitStarCount = 2;
                break;
            case 94:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "7", 3);
                shapeIdx = 6;
                limitStarCount = 3;
                break;
            case 135:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "7", 4);
                shapeIdx = 6;
                limitStarCount = 4;
                break;
            case 260:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "7", 5);
                shapeIdx = 6;
                limitStarCount = 5;
                break;
            case 5:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "8", 1);
                shapeIdx = 7;
                limitStarCount = 1;
                break;
            case 35:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "8", 2);
                shapeIdx = 7;
                limitStarCount = 2;
                break;
            case 88:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "8", 3);
                shapeIdx = 7;
                limitStarCount = 3;
                break;
            case 128:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "8", 4);
                shapeIdx = 7;
                limitStarCount = 4;
                break;
            case 149:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "8", 5);
                shapeIdx = 7;
                limitStarCount = 5;
                break;
            case 156:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "8", 6);
                shapeIdx = 7;
                limitStarCount = 6;
                break;
            case 163:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "8", 7);
                shapeIdx = 7;
                limitStarCount = 7;
                break;
            case 170:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "8", 8);
                shapeIdx = 7;
                limitStarCount = 8;
                break;
            // The ninth and last entry of levelDataBlock8, so this stores the cap of 9 that
            // listQuest1LimitStar gives shape index 7.
            case 300:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "8", 9);
                shapeIdx = 7;
                limitStarCount = 9;
                break;
            case 16:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "9", 1);
                shapeIdx = 8;
                limitStarCount = 1;
                break;
            case 64:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "9", 2);
                shapeIdx = 8;
                limitStarCount = 2;
                break;
            case 121:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "9", 3);
                shapeIdx = 8;
                limitStarCount = 3;
                break;
            case 200:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "9", 4);
                shapeIdx = 8;
                limitStarCount = 4;
                break;
            case 12:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "10", 1);
                shapeIdx = 9;
                limitStarCount = 1;
                break;
            case 52:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "10", 2);
                shapeIdx = 9;
                limitStarCount = 2;
                break;
            case 107:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "10", 3);
                shapeIdx = 9;
                limitStarCount = 3;
                break;
            case 230:
                PlayerPrefs.SetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "10", 4);
                shapeIdx = 9;
                limitStarCount = 4;
                break;
            default:
                break;
        }

        Utilities.Log(limitStarCount);



        // While the game-over canvas exists, the prefs write above has already happened, but
        // neither the ad nor the panel is shown and action is not passed on.
        if (CanvasGameOver.instance)
            return;
        

        // A matched milestone schedules the interstitial 0.3 seconds later and opens the
        // completion panel at once, handing it action. With no match the interstitial runs
        // immediately and action goes nowhere, so a caller only reaches action through the panel.
        if (limitStarCount > 0)
        {
            // This is a call by method name, so the string must match ShowInterstitial exactly; a
            // rename is not caught at compile time here, unlike the direct call below.
            GlobalServices.shareInstance.Invoke("ShowInterstitial", 0.3f);
            GlobalServices.shareInstance.ShowPanelQuestCompleted(shapeIdx, limitStarCount, action);
        }
        else
        {
            GlobalServices.shareInstance.ShowInterstitial();
        }

    }

    /// <summary>
    /// Returns the percent of the way level has come through the current segment of one shape's
    /// ladder, or -1 once the ladder is complete. With stored count c the segment runs from entry c
    /// - 1 (or from level 0 when c is 0) to entry c. Example: shape index 2 uses {18, 70, 190};
    /// with count 1 and level 44 the result is 100 * (44 - 18) / (70 - 18) = 50. The result is not
    /// clamped, so a level past the target gives more than 100.
    /// </summary>
    public static float GetQuestProgress(int level, int shapeIdx)
    {
        // Stays 0 for a shapeIdx outside 0 to 9, and for a stored count that no branch covers,
        // such as a negative one or one above the table length.
        float progress = 0;
        int limitStar = 0;
        switch (shapeIdx)
        {
            case 0:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "1", 0);
                // Shape index 0 has a single milestone, so any nonzero count yields -1. The other
                // cases test each count exactly instead.
                if (limitStar == 0)
                {
                    // Casting 100 to float first makes the division floating point: level 10 gives
                    // 1000 / 30 = 33.33 rather than the integer 33.
                    progress = (float)100 * level / levelDataBlock1[0];
                }
                else
                {
                    progress = -1;
                }
                break;
            case 1:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "2", 0);
                if (limitStar == 0)
                {
                    progress = (float)100 * level / levelDataBlock2[0];
                }
                else if (limitStar == 1)
                {
                    // For shape index 1 at count 1 the segment is 25 to 82, so level 53 gives 100
                    // * 28 / 57, about 49.1.
                    progress = (float)100 * (level - levelDataBlock2[0]) / (levelDataBlock2[1] - levelDataBlock2[0]);
                }
                else if (limitStar == 2)
                {
                    progress = -1;
                }
                break;
            case 2:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "3", 0);
                if (limitStar == 0)
                {
                    progress = (float)100 * level / levelDataBlock3[0];
                }
                else if (limitStar == 1)
                {
                    progress = (float)100 * (level - levelDataBlock3[0]) / (levelDataBlock3[1] - levelDataBlock3[0]);
                }
                else if (limitStar == 2)
                {
                    // At count 2 the segment is 70 to 190, so level 130 gives 100 * 60 / 120 = 50.
                    progress = (float)100 * (level - levelDataBlock3[1]) / (levelDataBlock3[2] - levelDataBlock3[1]);
                }
                else if (limitStar == 3)
                {
                    progress = -1;
                }
                break;
            case 3:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "4", 0);
                if (limitStar == 0)
                {
                    progress = (float)100 * level / levelDataBlock4[0];
                }
                else if (limitStar == 1)
                {
                    progress = (float)100 * (level - levelDataBlock4[0]) / (levelDataBlock4[1] - levelDataBlock4[0]);
                }
                else if (limitStar == 2)
                {
                    progress = (float)100 * (level - levelDataBlock4[1]) / (levelDataBlock4[2] - levelDataBlock4[1]);
                }
                else if (limitStar == 3)
                {
                    progress = (float)100 * (level - levelDataBlock4[2]) / (levelDataBlock4[3] - levelDataBlock4[2]);
                }
                else if (limitStar == 4)
                {
                    progress = -1;
                }
                break;
            case 4:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "5", 0);
                if (limitStar == 0)
                {
                    progress = (float)100 * level / levelDataBlock5[0];
                }
                else if (limitStar == 1)
                {
                    progress = (float)100 * (level - levelDataBlock5[0]) / (levelDataBlock5[1] - levelDataBlock5[0]);
                }
                else if (limitStar == 2)
                {
                    progress = (float)100 * (level - levelDataBlock5[1]) / (levelDataBlock5[2] - levelDataBlock5[1]);
                }
                else if (limitStar == 3)
                {
                    progress = (float)100 * (level - levelDataBlock5[2]) / (levelDataBlock5[3] - levelDataBlock5[2]);
                }
                else if (limitStar == 4)
                {
                    progress = (float)100 * (level - levelDataBlock5[3]) / (levelDataBlock5[4] - levelDataBlock5[3]);
                }
                else if (limitStar == 5)
                {
                    progress = -1;
                }
                break;
            case 5:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "6", 0);
                if (limitStar == 0)
                {
                    progress = (float)100 * level / levelDataBlock6[0];
                }
                else if (limitStar == 1)
                {
                    progress = (float)100 * (level - levelDataBlock6[0]) / (levelDataBlock6[1] - levelDataBlock6[0]);
                }
                else if (limitStar == 2)
                {
                    progress = (float)100 * (level - levelDataBlock6[1]) / (levelDataBlock6[2] - levelDataBlock6[1]);
                }
                else if (limitStar == 3)
                {
                    progress = -1;
                }
                break;
            case 6:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "7", 0);
                if (limitStar == 0)
                {
                    progress = (float)100 * level / levelDataBlock7[0];
                }
                else if (limitStar == 1)
                {
                    progress = (float)100 * (level - levelDataBlock7[0]) / (levelDataBlock7[1] - levelDataBlock7[0]);
                }
                else if (limitStar == 2)
                {
                    progress = (float)100 * (level - levelDataBlock7[1]) / (levelDataBlock7[2] - levelDataBlock7[1]);
                }
                else if (limitStar == 3)
                {
                    progress = (float)100 * (level - levelDataBlock7[2]) / (levelDataBlock7[3] - levelDataBlock7[2]);
                }
                else if (limitStar == 4)
                {
                    progress = (float)100 * (level - levelDataBlock7[3]) / (levelDataBlock7[4] - levelDataBlock7[3]);
                }
                else if (limitStar == 5)
                {
                    progress = -1;
                }
                break;
            case 7:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "8", 0);
                if (limitStar == 0)
                {
                    // With count 0 the segment starts at level 0, so level 2 gives 100 * 2 / 5 =
                    // 40.
                    progress = (float)100 * level / levelDataBlock8[0];
                }
                else if (limitStar == 1)
                {
                    progress = (float)100 * (level - levelDataBlock8[0]) / (levelDataBlock8[1] - levelDataBlock8[0]);
                }
                else if (limitStar == 2)
                {
                    progress = (float)100 * (level - levelDataBlock8[1]) / (levelDataBlock8[2] - levelDataBlock8[1]);
                }
                else if (limitStar == 3)
                {
                    progress = (float)100 * (level - levelDataBlock8[2]) / (levelDataBlock8[3] - levelDataBlock8[2]);
                }
                else if (limitStar == 4)
                {
                    progress = (float)100 * (level - levelDataBlock8[3]) / (levelDataBlock8[4] - levelDataBlock8[3]);
                }
                else if (limitStar == 5)
                {
                    // Later segments of this ladder are short: count 5 spans 149 to 156, so each
                    // level moves progress by about 14.3.
                    progress = (float)100 * (level - levelDataBlock8[4]) / (levelDataBlock8[5] - levelDataBlock8[4]);
                }
                else if (limitStar == 6)
                {
                    progress = (float)100 * (level - levelDataBlock8[5]) / (levelDataBlock8[6] - levelDataBlock8[5]);
                }
                else if (limitStar == 7)
                {
                    progress = (float)100 * (level - levelDataBlock8[6]) / (levelDataBlock8[7] - levelDataBlock8[6]);
                }
                else if (limitStar == 8)
                {
                    progress = (float)100 * (level - levelDataBlock8[7]) / (levelDataBlock8[8] - levelDataBlock8[7]);
                }
                else if (limitStar == 9)
                {
                    // The ninth milestone is the last, so a count of 9 is the finished state for
                    // this shape.
                    progress = -1;
                }
                break;
            case 8:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "9", 0);
                if (limitStar == 0)
                {
                    progress = (float)100 * level / levelDataBlock9[0];
                }
                else if (limitStar == 1)
                {
                    progress = (float)100 * (level - levelDataBlock9[0]) / (levelDataBlock9[1] - levelDataBlock9[0]);
                }
                else if (limitStar == 2)
                {
                    progress = (float)100 * (level - levelDataBlock9[1]) / (levelDataBlock9[2] - levelDataBlock9[1]);
                }
                else if (limitStar == 3)
                {
                    progress = (float)100 * (level - levelDataBlock9[2]) / (levelDataBlock9[3] - levelDataBlock9[2]);
                }
                else if (limitStar == 4)
                {
                    progress = -1;
                }
                break;
            case 9:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "10", 0);
                if (limitStar == 0)
                {
                    progress = (float)100 * level / levelDataBlock10[0];
                }
                else if (limitStar == 1)
                {
                    progress = (float)100 * (level - levelDataBlock10[0]) / (levelDataBlock10[1] - levelDataBlock10[0]);
                }
                else if (limitStar == 2)
                {
                    progress = (float)100 * (level - levelDataBlock10[1]) / (levelDataBlock10[2] - levelDataBlock10[1]);
                }
                else if (limitStar == 3)
                {
                    progress = (float)100 * (level - levelDataBlock10[2]) / (levelDataBlock10[3] - levelDataBlock10[2]);
                }
                else if (limitStar == 4)
                {
                    progress = -1;
                }
                break;
            default:
                break;
        }

        return progress;
    }

    /// <summary>
    /// Reads the stored count for shapes 0 to 9, mapping index i to key suffix i + 1. Any other
    /// index, or a missing key, gives 0.
    /// </summary>
    public static int GetLimitStar(int shapeIdx)
    {
        int limitStar = 0;
        switch (shapeIdx)
        {
            case 0:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "1", 0);
                break;
            case 1:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "2", 0);
                break;
            case 2:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "3", 0);
                break;
            case 3:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "4", 0);
                break;
            case 4:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "5", 0);
                break;
            case 5:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "6", 0);
                break;
            case 6:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "7", 0);
                break;
            case 7:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "8", 0);
                break;
            case 8:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "9", 0);
                break;
            case 9:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "10", 0);
                break;
            default:
                break;
        }

        return limitStar;
    }

    /// <summary>
    /// Returns the next milestone level for a shape. That is entry 0 when nothing is stored, the
    /// entry at the stored count otherwise, and -1 once the count equals the table length. Example:
    /// shape index 7 with count 3 returns levelDataBlock8[3] = 128. A negative count or an index
    /// outside 0 to 9 returns 0, and a count above the table length would index past the array and
    /// throw.
    /// </summary>
    public static int GetLevelToReach(int shapeIdx)
    {
        int level = PlayerPrefs.GetInt(Utilities.KEY_CURRENT_LEVEL, 1);
        int limitStar = 0;
        int levelToReach = 0;
        switch (shapeIdx)
        {
            case 0:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "1", 0);
                if (limitStar == 0)
                {
                    // As in GetQuestProgress, shape index 0 treats any nonzero count as finished
                    // rather than comparing it with the length.
                    levelToReach = levelDataBlock1[0];
                }
                else
                {
                    levelToReach = -1;
                }
                break;
            case 1:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "2", 0);
                if (limitStar == 0)
                {
                    levelToReach = levelDataBlock2[0];
                }
                else if(limitStar > 0)
                {
                    // A count equal to the length means every milestone is stored, so there is no
                    // next level. Example: count 2 for shape index 1 equals levelDataBlock2.Length
                    // and returns -1.
                    if (limitStar == levelDataBlock2.Length)
                        levelToReach = -1;
                    else
                        levelToReach = levelDataBlock2[limitStar];
                }
                break;
            case 2:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "3", 0);
                if (limitStar == 0)
                {
                    levelToReach = levelDataBlock3[0];
                }
                else if (limitStar > 0)
                {
                    if (limitStar == levelDataBlock3.Length)
                        levelToReach = -1;
                    else
                        levelToReach = levelDataBlock3[limitStar];
                }
                break;
            case 3:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "4", 0);
                if (limitStar == 0)
                {
                    levelToReach = levelDataBlock4[0];
                }
                else if (limitStar > 0)
                {
                    if (limitStar == levelDataBlock4.Length)
                        levelToReach = -1;
                    else
                        levelToReach = levelDataBlock4[limitStar];
                }
                break;
            case 4:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "5", 0);
                if (limitStar == 0)
                {
                    levelToReach = levelDataBlock5[0];
                }
                else if (limitStar > 0)
                {
                    if (limitStar == levelDataBlock5.Length)
                        levelToReach = -1;
                    else
                        levelToReach = levelDataBlock5[limitStar];
                }
                break;
            case 5:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "6", 0);
                if (limitStar == 0)
                {
                    levelToReach = levelDataBlock6[0];
                }
                else if (limitStar > 0)
                {
                    if (limitStar == levelDataBlock6.Length)
                        levelToReach = -1;
                    else
                        levelToReach = levelDataBlock6[limitStar];
                }
                break;
            case 6:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "7", 0);
                if (limitStar == 0)
                {
                    levelToReach = levelDataBlock7[0];
                }
                else if (limitStar > 0)
                {
                    if (limitStar == levelDataBlock7.Length)
                        levelToReach = -1;
                    else
                        levelToReach = levelDataBlock7[limitStar];
                }
                break;
            case 7:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "8", 0);
                if (limitStar == 0)
                {
                    levelToReach = levelDataBlock8[0];
                }
                else if (limitStar > 0)
                {
                    if (limitStar == levelDataBlock8.Length)
                        levelToReach = -1;
                    else
                        levelToReach = levelDataBlock8[limitStar];
                }
                break;
            case 8:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "9", 0);
                if (limitStar == 0)
                {
                    levelToReach = levelDataBlock9[0];
                }
                else if (limitStar > 0)
                {
                    if (limitStar == levelDataBlock9.Length)
                        levelToReach = -1;
                    else
                        levelToReach = levelDataBlock9[limitStar];
                }
                break;
            case 9:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "10", 0);
                if (limitStar == 0)
                {
                    levelToReach = levelDataBlock10[0];
                }
                else if (limitStar > 0)
                {
                    if (limitStar == levelDataBlock10.Length)
                        levelToReach = -1;
                    else
                        levelToReach = levelDataBlock10[limitStar];
                }
                break;
            default:
                break;
        }

        return levelToReach;
    }

    /// <summary>
    /// Returns the stored count plus 1, capped at the shape's maximum, which is the count the next
    /// milestone will store. Once the ladder is complete it returns the maximum itself. Example:
    /// shape index 5 has cap 3, so count 1 returns 2 and count 3 returns 3. A negative stored count
    /// returns that count plus 1, and an index outside 0 to 9 returns 0.
    /// </summary>
    public static int GetLimitStarToReach(int shapeIdx)
    {
        int level = PlayerPrefs.GetInt(Utilities.KEY_CURRENT_LEVEL, 1);
        int limitStar = 0;
        switch (shapeIdx)
        {
            case 0:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "1", 0);                
                if (limitStar < 1)
                {
                    return limitStar + 1;
                }
                // With a single milestone, shape index 0 returns 1 both before and after reaching
                // it.
                return 1;
            case 1:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "2", 0);
                if (limitStar < 2)
                {
                    return limitStar + 1;
                }
                return 2;
            case 2:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "3", 0);
                if (limitStar < 3)
                {
                    return limitStar + 1;
                }
                return 3;
            case 3:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "4", 0);
                if (limitStar < 4)
                {
                    return limitStar + 1;
                }
                return 4;
            case 4:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "5", 0);
                if (limitStar < 5)
                {
                    return limitStar + 1;
                }
                return 5;
            case 5:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "6", 0);
                if (limitStar < 3)
                {
                    return limitStar + 1;
                }
                return 3;
            case 6:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "7", 0);
                if (limitStar < 5)
                {
                    return limitStar + 1;
                }
                return 5;
            case 7:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "8", 0);
                

                

                // Shape index 7 is the one with cap 9, matching the nine entries of
                // levelDataBlock8.
                if (limitStar < 9)
                {
                    return limitStar + 1;
                }
                return 9;
            case 8:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "9", 0);
                if (limitStar < 4)
                {
                    return limitStar + 1;
                }
                return 4;
            case 9:
                limitStar = PlayerPrefs.GetInt(Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + "10", 0);
                if (limitStar < 4)
                {
                    return limitStar + 1;
                }
                return 4;
            default:
                break;
        }

        return limitStar;
    }

    /// <summary>
    /// True only when every shape's stored count equals its cap; it stops at the first mismatch.
    /// The test is equality, so a count above the cap also counts as a mismatch.
    /// </summary>
    public static bool IsAllQuest1Unlocked()
    {
        for(int i = 0; i < listQuest1LimitStar.Length; i++)
        {
            if (GetLimitStar(i) != listQuest1LimitStar[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Picks uniformly at random one pair from candidates built from stored counts: x is the
    /// zero-based shape index and y a star count. Returns null when no candidate exists or when
    /// numOfStarInBlock is not 2, 3 or 4. Keys are built by appending the int loop counter, which
    /// gives the same "1" to "10" suffixes the other methods use.
    /// </summary>
    public static Vector2? GetRandomBlockIndexQuest1(int numOfStarInBlock)
    {
        string keyLimitStarCount = Utilities.KEY_LIMIT_STAR_COUNT_SHAPE;
        List<Vector2> listAvailableBlock = new List<Vector2>();
        switch (numOfStarInBlock)
        {
            case 2:
                // For two stars, shape index 0 offers star count 1 while its count is 0. Every
                // other shape offers 1 and 2 at count 0, only 2 at count 1, and nothing from count
                // 2 up. With nothing stored this yields 1 + 9 * 2 = 19 candidates.
                for(int i = 1; i <= 10; i++)
                {
                    int limitStar = PlayerPrefs.GetInt(keyLimitStarCount + i, 0);
                    if (i == 1)
                    {
                        if (limitStar == 0)
                        {
                            listAvailableBlock.Add(new Vector2(0, 1));
                        }
                    }
                    else
                    {
                        if (limitStar == 1)
                        {
                            listAvailableBlock.Add(new Vector2(i - 1, 2));
                        }
                        else if (limitStar == 0)
                        {
                            listAvailableBlock.Add(new Vector2(i - 1, 1));
                            listAvailableBlock.Add(new Vector2(i - 1, 2));
                        }
                    }
                }
                if (listAvailableBlock.Count == 0)
                    return null;
                // The int overload of UnityEngine.Random.Range excludes its maximum, so passing
                // Count gives each index from 0 to Count - 1 an equal chance.
                return listAvailableBlock[Random.Range(0, listAvailableBlock.Count)];
            case 3:
                // For three stars the loop starts at suffix 2 (shape index 1, cap 2), which offers
                // only star count 2 and only while its count is below 2. The other shapes offer 3
                // at count 2, 2 at count 3, both 2 and 3 below count 2, and nothing above count 3.
                for (int i = 2; i <= 10; i++)
                {
                    int limitStar = PlayerPrefs.GetInt(keyLimitStarCount + i, 0);
                    if (i == 2)
                    {
                        if (limitStar < 2)
                        {
                            listAvailableBlock.Add(new Vector2(i - 1, 2));
                        }
                    }
                    else
                    {
                        if (limitStar <= 3)
                        {
                            if (limitStar == 2)
                            {
                                listAvailableBlock.Add(new Vector2(i - 1, 3));
                            }
                            else if (limitStar == 3)
                            {
                                listAvailableBlock.Add(new Vector2(i - 1, 2));
                            }
                            else
                            {
                                listAvailableBlock.Add(new Vector2(i - 1, 2));
                                listAvailableBlock.Add(new Vector2(i - 1, 3));
                            }
                            
                        }
                    }
                }
                if (listAvailableBlock.Count == 0)
                    return null;
                return listAvailableBlock[Random.Range(0, listAvailableBlock.Count)];
            case 4:
                // For four stars, shape indexes 3 to 9 are scanned, skipping suffix 6 (shape index
                // 5), whose cap of 3 is below 4.
                for (int i = 4; i <= 10; i++)
                {
                    int limitStar = PlayerPrefs.GetInt(keyLimitStarCount + i, 0);
                    if (i != 6)
                    {
                        if (listQuest1LimitStar[i - 1] > 4)
                        {
                            // Shapes whose cap is above 4 (indexes 4, 6 and 7) get a random star
                            // count. The + 1 makes the cap itself reachable. Example: shape index
                            // 7 at count 2 calls Random.Range(4, 10), which draws from 4 to 9.
                            if (limitStar < 4)
                            {
                                listAvailableBlock.Add(new Vector2(i - 1, Random.Range(4, listQuest1LimitStar[i - 1] + 1)));
                            }
                            else if (limitStar < listQuest1LimitStar[i - 1])
                            {
                                // A star count above the limit, up to the cap; a shape at its cap
                                // is not offered.
                                listAvailableBlock.Add(new Vector2(i - 1, Random.Range(limitStar + 1, listQuest1LimitStar[i - 1] + 1)));
                            }
                        }
                        else
                        {
                            // Shapes whose cap is exactly 4 (indexes 3, 8 and 9) offer star count
                            // 4 only while their count is below 4.
                            if (limitStar < 4)
                            {
                                listAvailableBlock.Add(new Vector2(i - 1, 4));
                            }
                        }
                    }
                }
                if (listAvailableBlock.Count == 0)
                    return null;
                return listAvailableBlock[Random.Range(0, listAvailableBlock.Count)];
            default:
                break;
        }
        return null;
    }

    /// <summary>
    /// Writes the stored count for whichever ladder contains the current level, with no UI and no
    /// quest-feature check, unlike CheckUnlockNewBlock. Entry j of table i stores j + 1 under
    /// suffix i + 1, the same mapping as that method's switch. Example: level 128 is entry 3 of
    /// levelDataBlock8, so suffix "8" gets 4.
    /// </summary>
    public static void CheckUnlockQuestLevel()
    {
        // The list order fixes i, so it must stay levelDataBlock1 through levelDataBlock10 for
        // suffix i + 1 to name the right shape.
        List<int[]> listLevel = new List<int[]>()
        {
            levelDataBlock1
            , levelDataBlock2
            , levelDataBlock3
            , levelDataBlock4
            , levelDataBlock5
            , levelDataBlock6
            , levelDataBlock7
            , levelDataBlock8
            , levelDataBlock9
            , levelDataBlock10
        };

        // A missing level key reads as 1, which appears in no table, so nothing is written.
        int level = PlayerPrefs.GetInt(Utilities.KEY_CURRENT_LEVEL, 1);
        string keyLimitStarCount = Utilities.KEY_LIMIT_STAR_COUNT_SHAPE;
        for(int i = 0; i < listLevel.Count; i++)
        {
            for(int j = 0; j < listLevel[i].Length; j++)
            {
                // Values are unique across the tables, so at most one write happens. The stored
                // count is overwritten, not raised, regardless of its earlier value.
                if (level == listLevel[i][j])
                {
                    PlayerPrefs.SetInt(keyLimitStarCount + (i + 1).ToString(), j + 1);
                    Utilities.Log("Set int : key : " + keyLimitStarCount + (i + 1).ToString() + " value: " + (j + 1).ToString());
                }
            }
        }
    }

    /// <summary>
    /// Gathers the quest2 threshold tables alongside the player's current totals: level, best
    /// score, stars collected, rotations, deletions and block changes.
    /// </summary>
    public static void CheckUnlockQuestNormal()
    {
        // This order puts Delete before ChangeBlock, whereas QuestType has ChangeBlock = 3 and
        // DeleteBlock = 4. For those two, a list index is therefore not the QuestType value.
        List<int[]> listQuestNormalData = new List<int[]>()
        {
            quest2Points
            , quest2Stars
            , quest2Rotate
            , quest2Delete
            , quest2ChangeBlock
        };

        Quest2DataList quest2DataList = Quest2DataList.getSharedInstance();

        int level = PlayerPrefs.GetInt(Utilities.KEY_CURRENT_LEVEL, 1);
        int points = GameData.GetSharedGamedata().bestScored;
        int stars = Statistics.GetNumStarCollected();
        int rotates = Statistics.GetNumRotate();
        int deletes = Statistics.GetNumDelete();
        int changeBlocks = Statistics.GetNumChangeBlock();

        string keyLimitStarCount = Utilities.KEY_LIMIT_STAR_COUNT_SHAPE;
    }
}
