/*
 * Drives the category level list shown after a mode is picked. OpenMenu fills up to ten reusable
 * rows for one ETYPE with localized titles and saved progress, then starts their entry animations.
 * Update then steps an ERNUM state machine once per frame. From the waiting state, Back runs a
 * staggered exit and hands control to the MENU Button controller, while a row press passes the
 * mode and row index to SelectStageCtrl.OpenMenu. SelectStageCtrl returns here through ResumeMenu,
 * and ResumeGame rebuilds the list while keeping the scroll offset; Start must run first because
 * it looks up every child the other methods use.
 */
using System;
using UnityEngine;

public class SelectMenuCtrl : MonoBehaviour
{
    /// <summary>
    /// States of the per-frame machine in Update; NONE makes Update do nothing until OpenMenu or
    /// ResumeMenu sets another state.
    /// </summary>
    private enum ERNUM
    {
        OPEN,
        OPEN_MOVE,
        SELECT_WAIT,
        SELECT_ITEM,
        CLOSE,
        CLOSE_MOVE,
        CLOSE_EXIT,
        NONE,
    }
    /// <summary>
    /// The int value of each category indexes IconBaseColor here and IconChipColor in
    /// SelectStageCtrl, so the order must stay matched with those color arrays; NUM equals the
    /// count of the four real categories.
    /// </summary>
    public enum ETYPE
    {
        TRANING,
        CHALLENGE,
        SPECIAL,
        CRAZY,
        NUM,
    }


    private GoogleAnalyticsV3 mGoogleAnalytics;
    private UserData mUserData;
    private BottonRootCtrl mTitle;
    private MenuButtonCtrl mMenuButton;
    private SelectStageCtrl mSelectStage;
    private GameObject mMenuTitle;
    private BottonCtrl mBack;
    private BottonCtrl[] mItem;
    /// <summary>
    /// Animator whose Finish flag marks the end of the current open or close animation; OpenMenu
    /// and the CLOSE state set it to whichever object animates last.
    /// </summary>
    private Animator mMoveCheck;
    private ScrollCtrl mScrollCtrl;
    private Transform mMenuBase;
    /// <summary>
    /// Rows in use for the current category; Start builds ten slots, and OpenMenu sets this to 4,
    /// 5, 5 or 6.
    /// </summary>
    private int mItemMax = 10;
    private ERNUM mRnum = ERNUM.NONE;
    /// <summary>
    /// Index of the pressed row, passed to SelectStageCtrl as its group id.
    /// </summary>
    private int mSelectItem;
    private ETYPE mMenuMode;
    /// <summary>
    /// One color per category, indexed by (int)ETYPE and applied to each row's Icon base sprite.
    /// </summary>
    public Color[] IconBaseColor = new Color[4];

    void Start()
    {
        mGoogleAnalytics = GameObject.Find("GAv3").GetComponent<GoogleAnalyticsV3>();
        mUserData = GameObject.Find("GameCtrl").GetComponent<UserData>();
        mTitle = transform.FindChild("Menu Title").GetComponent<BottonRootCtrl>();
        mMenuButton = transform.parent.FindChild("MENU Button").GetComponent<MenuButtonCtrl>();
        mSelectStage = transform.parent.FindChild("SELECT Stage").GetComponent<SelectStageCtrl>();

        mMenuTitle = mTitle.transform.FindChild("TitleBase").gameObject;
        mBack = mMenuTitle.transform.FindChild("cancel").GetComponent<BottonCtrl>();
        mScrollCtrl = transform.FindChild("Menu Base").GetComponent<ScrollCtrl>();
        // Ten slots are always built, so the row counts set in OpenMenu must stay at or below ten.
        mItem = new BottonCtrl[10];
        mMenuBase = transform.FindChild("Menu Base");
        // Rows sit 1.44 units apart going down, and each one is 0.01 further back in z; every
        // inner button is shifted 3.2 to the left of its row. Row 3, for example, lands at y
        // -4.32, z 0.03.
        Vector3 pos = new Vector3(0, 0, 0);
        Vector3 pos2 = new Vector3(-3.2f, 0, 0);
        for(int i = 0; i < mItemMax; i++)
        {
            GameObject obj = mMenuBase.FindChild("Select Item " + i.ToString()).gameObject;
            obj.transform.localPosition = pos;
            mItem[i] = obj.transform.FindChild("Select Item").GetComponent<BottonCtrl>();
            mItem[i].transform.localPosition = pos2;
            pos.y -= 1.44f;
            pos.z += 0.01f;
        }

    }

    void Update()
    {
        switch(mRnum)
        {
            // Runs once per open: sets the heading text, sets the scroll limit and shows the Back
            // button.
            case ERNUM.OPEN:
                switch (mMenuMode)
                {
                    case ETYPE.TRANING:
                        mMenuTitle.transform.FindChild("Info").GetComponent<TextMesh>().text = Localize.GetMess("traning");
                        break;
                    case ETYPE.CHALLENGE:
                        mMenuTitle.transform.FindChild("Info").GetComponent<TextMesh>().text = Localize.GetMess("challenge");
                        break;
                    case ETYPE.SPECIAL:
                        mMenuTitle.transform.FindChild("Info").GetComponent<TextMesh>().text = Localize.GetMess("special");
                        break;
                    case ETYPE.CRAZY:
                        mMenuTitle.transform.FindChild("Info").GetComponent<TextMesh>().text = Localize.GetMess("crazy");
                        break;
                }

                // The scroll end is the last row's depth minus 3.79, floored at zero. With six
                // rows the last row sits at y -7.2, giving 3.41; with four rows, 4.32 - 3.79 =
                // 0.53.
                Vector3 pos = new Vector3(0, 0, 0);
                if (mItemMax != 0)
                {
                    pos.y = -mItem[mItemMax - 1].transform.parent.localPosition.y - 3.79f;
                }
                pos.y = Mathf.Max(pos.y, 0);
                mScrollCtrl.EndPos = pos;
                mBack.gameObject.SetActive(true);
                mRnum = ERNUM.OPEN_MOVE;
                break;
            // Buttons come on only after the animation chosen in OpenMenu reports Finish, so
            // presses during the entry are not read.
            case ERNUM.OPEN_MOVE:
                if (!mMoveCheck.GetBool("Finish"))
                {
                    break;
                }
                GetComponent<BottonRootCtrl>().SetChildActive(true);
                mRnum = ERNUM.SELECT_WAIT;
                break;
            // Back is checked first and wins over a row press in the same frame; each CheckFlag is
            // cleared so the same press is not read again.
            case ERNUM.SELECT_WAIT:
                if (mBack.IsCheck())
                {
                    mBack.CheckFlag = false;
                    mRnum = ERNUM.CLOSE;
                    break;
                }
                for (int i = 0; i < mItemMax; i++)
                {
                    if (mItem[i].IsCheck())
                    {
                        mItem[i].CheckFlag = false;
                        mSelectItem = i;
                        // The scroll is reset before control leaves for the stage screen.
                        mScrollCtrl.Reset();
                        mRnum = ERNUM.SELECT_ITEM;
                        break;
                    }
                }
                break;
            // Turns off this menu's buttons and the title's, then opens the stage grid for this
            // mode and row; NONE keeps this machine idle until ResumeMenu.
            case ERNUM.SELECT_ITEM:
                GetComponent<BottonRootCtrl>().SetChildActive(false);
                mTitle.SetChildActive(false);
                mSelectStage.OpenMenu(mMenuMode, mSelectItem);
                mRnum = ERNUM.NONE;
                break;
            // Exit animations are staggered only for the rows on screen. min is the first visible
            // row, taken from the scroll offset, and max is at most five rows later. With offset
            // 2.0 and six rows, min = 1 and max = 6, so rows 1 to 5 get delays 1 to 5 and row 0
            // leaves at once.
            case ERNUM.CLOSE:
                GetComponent<BottonRootCtrl>().SetChildActive(false);
                mMenuTitle.GetComponent<AnimatorCtrl>().StartOUT(1);
                int min = Mathf.Max(0, (int)(mMenuBase.localPosition.y / 1.44f));
                int max = Mathf.Min(mItemMax, min + 5);
                for (int i = 0; i < min; i++)
                {
                    mItem[i].GetComponent<AnimatorCtrl>().StartOUT(0);
                }
                for(int i = min; i < max; i++)
                {
                    mItem[i].GetComponent<AnimatorCtrl>().StartOUT(i - min + 1);
                }
                for (int i = max; i < mItemMax; i++)
                {
                    mItem[i].GetComponent<AnimatorCtrl>().StartOUT(0);
                }
                // The last staggered row, or the title when there are no rows, decides when the
                // exit has finished.
                if (mItemMax == 0)
                {
                    mMoveCheck = mMenuTitle.GetComponent<Animator>();
                }
                else
                {
                    mMoveCheck = mItem[max - 1].GetComponent<Animator>();
                }
                // MENU Button's ResumeGame runs as the exit starts, while its OpenMenu waits for
                // CLOSE_EXIT, after the animation ends.
                mMenuButton.ResumeGame();
                mRnum = ERNUM.CLOSE_MOVE;
                break;
            case ERNUM.CLOSE_MOVE:                
                if (!mMoveCheck.GetBool("Finish"))
                {
                    break;
                }
                mRnum = ERNUM.CLOSE_EXIT;
                break;
            case ERNUM.CLOSE_EXIT:
                mMenuButton.OpenMenu();
                mRnum = ERNUM.NONE;
                break;
        }

    }

    /// <summary>
    /// Hides the Key marker under the row's Icon base.
    /// </summary>
    private void setKey(Transform obj, int num, bool flag)
    {
        obj.FindChild("Icon base").FindChild("Key").gameObject.SetActive(false);
    }
    /// <summary>
    /// Writes progress as two-digit counts; for example, play 3 with max 10 shows 03/10.
    /// </summary>
    private void setNums(Transform obj, int num, int play, int max)
    {
        obj.FindChild("Icon base").FindChild("Text").GetComponent<TextMesh>().text = string.Format("{0:D2}/{1:D2}", play, max);
    }
    private void setTitle(Transform obj, int num, string title, string info)
    {
        obj.FindChild("Title").GetComponent<TextMesh>().text = title;
        obj.FindChild("Info").GetComponent<TextMesh>().text = info;
    }

    /// <summary>
    /// Shows the title and this menu, fills the rows for Type and queues the entry animation;
    /// Update continues from the OPEN state. Start must already have run.
    /// </summary>
    public void OpenMenu(ETYPE Type,bool titleBase=false)
    {

        // Logs the SelectLevel screen to Google Analytics and sends it right away.
        mGoogleAnalytics.LogScreen("SelectLevel");
        mGoogleAnalytics.DispatchHits();
        mTitle.gameObject.SetActive(true);
        mTitle.SetChildActive(true);
	    this.mMenuMode = Type;
		gameObject.SetActive(true);
        switch(Type)
        {
            // Each case sets the row count and fills the rows. The max passed to setNums (10, 20,
            // 15 or 1) equals the stage count SelectStageCtrl.OpenMenu uses for that category.
            // Progress comes from UserData dictionaries keyed by a prefix plus the row index, such
            // as TLv_2 for training row 2.
            case ETYPE.TRANING:
                mItemMax = 4;
                for(int i = 0; i < mItemMax; i++)
                {
                    Transform obj = mMenuBase.FindChild("Select Item " + i.ToString()).FindChild("Select Item");
                    setKey(obj, i, true);
                    setNums(obj, i, mUserData.TraningStageLevel["TLv_" + i.ToString()], 10);
                    setTitle(obj, i, Localize.GetMess("tr_t_" + i.ToString()), Localize.GetMess("tr_i_" + i.ToString()));
                }
                break;
            case ETYPE.CHALLENGE:
                mItemMax = 5;
                for (int i = 0; i < mItemMax; i++)
                {
                    Transform obj = mMenuBase.FindChild("Select Item " + i.ToString()).FindChild("Select Item");
                    // The flag is true when the group is purchased or GetStarInfo for its last
                    // stage (index 19 of 20) is not negative; SelectStageCtrl treats negative star
                    // info as a lock.
                    setKey(obj, i, mUserData.CharengPurch[i] | UserData.GetStarInfo(UserData.ESTAGE_TYPE.CHARENG, i, 19) >= 0);
                    setNums(obj, i, mUserData.CharengStageLevel["CLv_" + i.ToString()], 20);
                    setTitle(obj, i, Localize.GetMess("ch_t_" + i.ToString()), Localize.GetMess("ch_i_" + i.ToString()));
                }
                break;
            case ETYPE.SPECIAL:
                mItemMax = 5;
                for (int i = 0; i < mItemMax; i++)
                {
                    Transform obj = mMenuBase.FindChild("Select Item " + i.ToString()).FindChild("Select Item");
                    // Same test as for challenge, using the last of fifteen stages, index 14.
                    setKey(obj, i, mUserData.SpecialPurch[i] | UserData.GetStarInfo(UserData.ESTAGE_TYPE.SPECIAL, i, 14) >= 0);
                    setNums(obj, i, mUserData.SpecialStageLevel["SLv_" + i.ToString()], 15);
                    setTitle(obj, i, Localize.GetMess("sp_t_" + i.ToString()), Localize.GetMess("sp_i_" + i.ToString()));
                }
                break;
            case ETYPE.CRAZY:
                mItemMax = 6;
                for (int i = 0; i < mItemMax; i++)
                {
                    Transform obj = mMenuBase.FindChild("Select Item " + i.ToString()).FindChild("Select Item");
                    setKey(obj, i, true);
                    // Crazy rows always show 00/01.
                    setNums(obj, i, 0, 1);
                    setTitle(obj, i, Localize.GetMess("cz_t_" + i.ToString()), Localize.GetMess("cz_i_" + i.ToString()));
                }
                break;
        }
        // The title enters with delay 1, the first five rows with delays 2 to 6 and any later rows
        // with delay 0. CheckFlag is cleared so a press left over from earlier is not read in
        // SELECT_WAIT.
        mMenuTitle.GetComponent<AnimatorCtrl>().StartIN(1);
        for (int i = 0; i < mItemMax; i++)
        {
            mItem[i].CheckFlag = false;
            mItem[i].GetComponent<AnimatorCtrl>().StartIN(i < 5 ? i + 2 : 0);
            mItem[i].transform.FindChild("Icon base").GetComponent<SpriteRenderer>().color = IconBaseColor[(int)mMenuMode];
        }
        // The fifth row, or the last row if there are fewer, animates last, so its Finish ends
        // OPEN_MOVE; with no rows the title is used instead.
        if (mItemMax == 0)
        {
            mMoveCheck = mMenuTitle.GetComponent<Animator>();
        }
        else
        {
            mMoveCheck = mItem[Mathf.Min(4, mItemMax - 1)].GetComponent<Animator>();
        }
        // The scroll starts at the top on every open.
        mMenuBase.localPosition = new Vector3(0, 0, 0);
        mRnum = ERNUM.OPEN;
    }
    /// <summary>
    /// Replays the Start animation on all ten rows, then hides the menu and leaves the machine
    /// idle.
    /// </summary>
    public void CloseMenu()
    {
        for (int i = 0; i < 10; i++)
        {
            mMenuBase.FindChild("Select Item " + i.ToString()).FindChild("Select Item").GetComponent<AnimatorCtrl>().Play("Start");
        }
		gameObject.SetActive(false);
		mRnum = ERNUM.NONE;
    }
    /// <summary>
    /// Turns the row and title buttons back on and goes straight to waiting for input, with no
    /// entry animation; SelectStageCtrl calls this when its grid closes.
    /// </summary>
    public void ResumeMenu()
    {
        GetComponent<BottonRootCtrl>().SetChildActive(true);
        mTitle.SetChildActive(true);
        mRnum = ERNUM.SELECT_WAIT;
    }

    /// <summary>
    /// Rebuilds the rows through OpenMenu so the progress text is refreshed, then restores the
    /// scroll offset that OpenMenu reset. Rows and title replay their entry with delay 4, buttons
    /// stay off, and NONE overrides the OPEN state that OpenMenu set.
    /// </summary>
    public void ResumeGame()
    {
        Vector3 nowPos = mMenuBase.localPosition;
        OpenMenu(mMenuMode);
        mMenuBase.localPosition = nowPos;
        for(int i = 0 ; i < mItemMax ; i++){
            mItem[i].GetComponent<AnimatorCtrl>().StartIN(4);
            mItem[i].transform.FindChild("Icon base").GetComponent<SpriteRenderer>().color = IconBaseColor[(int)mMenuMode];
        }
        mMenuTitle.GetComponent<AnimatorCtrl>().StartIN(4);
        GetComponent<BottonRootCtrl>().SetChildActive(false);
        mRnum = ERNUM.NONE;
    }

}
