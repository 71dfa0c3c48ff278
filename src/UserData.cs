/*
 * Loads the stage table from the StageList resource and keeps the player's progress in
 * PlayerPrefs: per-stage clear bits, movie views that open a locked stage, and a special-mode
 * unlock. Awake fills the four StageData tables, sets the static instance and counts cleared
 * stages per level. The static queries then combine clear bits, purchase flags and movie views to
 * decide whether a stage is cleared, playable, locked or openable by a movie. Every static method
 * that reads instance needs Awake to have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserData : MonoBehaviour {
    // SelectMenuCtrl.ETYPE's order
    public enum ESTAGE_TYPE {
        TRANING,
        CHARENG,
        SPECIAL,
        CRAZY,
    };

    // one row of the resource StageList
    public class StageData {
        public string mFileName;
        public int mColorIndex;
        public int mTimeLimit;
        public int mStrokeLimit;
    };

    public static UserData instance;

    public static int[] TraningStageColNum = { 2, 3, 3, 4 };
    public static int[] CharengStageColNum = { 3, 4, 4, 5, 5 };
    public static int[] SpecialStageColNum = { 4, 5, 5, 6, 6 };
    public static int[] CrazyStageColNum = { 3, 4, 4, 5, 5, 6 };
    public static int[] CrazyStageSize = { 3, 4, 5, 6, 7, 8 };
    /// <summary>
    /// Stages per level for each type, in ESTAGE_TYPE order, equal to the second size of the
    /// matching table below.
    /// </summary>
    private static int[] mStageNum = { 10, 20, 15, 1 };

    public StageData[,] mTraningStage = new StageData[4, 10];
    public StageData[,] mCharengStage = new StageData[5, 20];
    public StageData[,] mSpecialStage = new StageData[5, 15];
    public StageData[,] mCrazyStage = new StageData[6, 1];

    // cleared stages of each level
    public Dictionary<string, int> TraningStageLevel = new Dictionary<string, int>();
    public Dictionary<string, int> CharengStageLevel = new Dictionary<string, int>();
    public Dictionary<string, int> SpecialStageLevel = new Dictionary<string, int>();

    // purchases: only a store sets them, and the program has none
    public bool[] CharengPurch = new bool[5];
    public bool[] SpecialPurch = new bool[5];
    private bool mAllUnlock;
    private bool mMovieSkip;

    //---------------------------------------------------------------------.
    void Awake() {
        instance = this;
        TextAsset list = (TextAsset)Resources.Load("StageList");
        foreach ( string line in list.text.Split('\n') ) {
            // Splits on tabs, spaces and carriage returns alike. A field holding a space therefore
            // gives more than seven fields, and the line is skipped.
            string[] v = line.Split(new char[] { '\t', ' ', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            if ( v.Length != 7 ) {
                continue;
            }
            StageData data = new StageData();
            // The fields are type name, level, stage number, file name, color index, time limit
            // and stroke limit.
            data.mFileName = v[3];
            data.mColorIndex = int.Parse(v[4]);
            data.mTimeLimit = int.Parse(v[5]);
            data.mStrokeLimit = int.Parse(v[6]);
            // Enum.Parse needs the exact enum name, such as CHARENG, and throws on any other. A
            // level or stage past the table's size throws too.
            getTable((ESTAGE_TYPE)Enum.Parse(typeof(ESTAGE_TYPE), v[0]))[int.Parse(v[1]), int.Parse(v[2])] = data;
        }
        // Loops to 5 for all three types. countLevel returns early for TRANING's level 4, because
        // that table has only four rows.
        for ( int i = 0; i < 5; i++ ) {
            countLevel(ESTAGE_TYPE.TRANING, i);
            countLevel(ESTAGE_TYPE.CHARENG, i);
            countLevel(ESTAGE_TYPE.SPECIAL, i);
        }
    }

    //---------------------------------------------------------------------.
    private StageData[,] getTable(ESTAGE_TYPE type) {
        switch ( type ) {
        case ESTAGE_TYPE.TRANING: return mTraningStage;
        case ESTAGE_TYPE.CHARENG: return mCharengStage;
        case ESTAGE_TYPE.SPECIAL: return mSpecialStage;
        }
        // CRAZY, and any value outside the enum, get the crazy table.
        return mCrazyStage;
    }

    //---------------------------------------------------------------------.
    // TraningStageLevel["TLv_i"], CharengStageLevel["CLv_i"], SpecialStageLevel["SLv_i"]
    private void countLevel(ESTAGE_TYPE type, int id) {
        StageData[,] table = getTable(type);
        if ( id >= table.GetLength(0) ) {
            return;
        }
        int count = 0;
        for ( int i = 0; i < mStageNum[(int)type]; i++ ) {
            // A stage counts as cleared when any bit is set.
            if ( GetClearInfo(type, id, i) != 0 ) {
                count++;
            }
        }
        switch ( type ) {
        case ESTAGE_TYPE.TRANING: TraningStageLevel["TLv_" + id] = count; break;
        case ESTAGE_TYPE.CHARENG: CharengStageLevel["CLv_" + id] = count; break;
        case ESTAGE_TYPE.SPECIAL: SpecialStageLevel["SLv_" + id] = count; break;
        }
    }

    //---------------------------------------------------------------------.
    private static string key(string name, ESTAGE_TYPE type, int id, int num) {
        // For example, key("Clear", CHARENG, 2, 5) gives Clear_1_2_5.
        return name + "_" + (int)type + "_" + id + "_" + num;
    }

    //---------------------------------------------------------------------.
    // the first stage, or the one before is clear and the level is free or bought
    private static bool isOpen(ESTAGE_TYPE type, int id, int num) {
        if ( num == 0 ) {
            return true;
        }
        if ( GetClearInfo(type, id, num - 1) == 0 ) {
            return false;
        }
        switch ( type ) {
        // In CHARENG and SPECIAL, a stage after the first also needs its level's purchase flag.
        // TRANING and CRAZY need only the previous clear.
        case ESTAGE_TYPE.CHARENG: return instance.CharengPurch[id];
        case ESTAGE_TYPE.SPECIAL: return instance.SpecialPurch[id];
        }
        return true;
    }

    //---------------------------------------------------------------------.
    // bits 1 clear, 2 time, 4 stroke; 0 not cleared
    public static int GetClearInfo(ESTAGE_TYPE type, int id, int num) {
        // An absent key reads as 0.
        return PlayerPrefs.GetInt(key("Clear", type, id, num));
    }

    //---------------------------------------------------------------------.
    // keeps the bits earned before; 0 drops the record
    public static void SetClearInfo(ESTAGE_TYPE type, int id, int num, int value) {
        // Stored 1 and value 4 give 5. The level count is redone and saved at once.
        PlayerPrefs.SetInt(key("Clear", type, id, num), value == 0 ? 0 : GetClearInfo(type, id, num) | value);
        instance.countLevel(type, id);
        PlayerPrefs.Save();
    }

    //---------------------------------------------------------------------.
    // clear bits, 0 playable, -1 locked, -2 a movie opens it, -3 all unlocked
    public static int GetStarInfo(ESTAGE_TYPE type, int id, int num) {
        int clear = GetClearInfo(type, id, num);
        if ( clear != 0 ) {
            return clear;
        }
        // The checks run in this order, so clear bits win over every lock.
        if ( type == ESTAGE_TYPE.SPECIAL && !IsSpecialUnlock() ) {
            return -1;
        }
        if ( isOpen(type, id, num) || PlayerPrefs.GetInt(key("Movie", type, id, num)) > 0 ) {
            return 0;
        }
        if ( GetAllUnlock() ) {
            return -3;
        }
        // Stage 0 never reaches here, because isOpen returns true for it, so num - 1 is never -1.
        // Example: CHARENG level 1 stage 3, not bought, with stage 2 cleared and no movie view,
        // gives -2.
        if ( GetClearInfo(type, id, num - 1) != 0 ) {
            return -2;
        }
        return -1;
    }

    //---------------------------------------------------------------------.
    // the next stage's number, -1 when it needs a movie, -9999 when there is none or it is locked
    public static int CheckNextStage(ESTAGE_TYPE type, int id, int num) {
        // With 10 TRANING stages, num 9 gives -9999. Results of -3 and 0 fall through to num + 1.
        if ( num + 1 >= mStageNum[(int)type] ) {
            return -9999;
        }
        switch ( GetStarInfo(type, id, num + 1) ) {
        case -1: return -9999;
        case -2: return -1;
        }
        return num + 1;
    }

    //---------------------------------------------------------------------.
    public static void SetMovieView(ESTAGE_TYPE type, int id, int num) {
        PlayerPrefs.SetInt(key("Movie", type, id, num), 1);
        PlayerPrefs.Save();
    }

    //---------------------------------------------------------------------.
    // the stage starts: its movie view is used
    public static void UseMovieView(ESTAGE_TYPE type, int id, int num) {
        int view = PlayerPrefs.GetInt(key("Movie", type, id, num));
        if ( view > 0 ) {
            // Each start spends one stored view; at 0 nothing changes.
            PlayerPrefs.SetInt(key("Movie", type, id, num), view - 1);
            PlayerPrefs.Save();
        }
    }

    //---------------------------------------------------------------------.
    public static int GetMovieView(ESTAGE_TYPE type, int id, int num) {
        // Already cleared, open or all-unlocked stages report 1 whatever count is stored.
        if ( GetClearInfo(type, id, num) != 0 || isOpen(type, id, num) || GetAllUnlock() ) {
            return 1;
        }
        return PlayerPrefs.GetInt(key("Movie", type, id, num));
    }

    //---------------------------------------------------------------------.
    public static bool GetAllUnlock() {
        return instance.mAllUnlock;
    }

    //---------------------------------------------------------------------.
    public static bool IsMovieSkip() {
        return instance.mMovieSkip;
    }

    //---------------------------------------------------------------------.
    public static bool IsSpecialUnlock() {
        return PlayerPrefs.GetInt("SpecialUnlock") != 0;
    }

    //---------------------------------------------------------------------.
    // the review's reward
    public static void UnlockSpecialLock() {
        PlayerPrefs.SetInt("SpecialUnlock", 1);
        PlayerPrefs.Save();
    }
};
