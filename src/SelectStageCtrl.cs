/*
 * Shows the stage grid for one category group chosen in SelectMenuCtrl. OpenMenu lays out up to
 * fifty chips in five columns and marks each with a star or lock sprite from UserData; Update
 * steps an ERNUM machine each frame. A chip press either plays a rewarded ad first, for the chip
 * marked as movie-locked, or slides the chip toward the GAME object and then calls
 * GameMainCtrl.OpenGame with the mode, group and stage index. Back plays the exit and returns to
 * SelectMenuCtrl through ResumeMenu. ResumeGame reopens the grid after play and may show a review
 * prompt, whose return is detected through OnApplicationPause and the REVIEW_WAIT state.
 */
using UnityEngine;
using System;

public class SelectStageCtrl : MonoBehaviour
{
    /// <summary>
    /// Per-frame states; REVIEW_WAIT holds the machine until the app has been paused and resumed,
    /// then restores mReviewRnum.
    /// </summary>
    private enum ERNUM
    {
        OPEN,
        OPEN_MOVE,
        SELECT_WAIT,
        SELECT_ITEM,
        SELECT_ITEM_WAIT,
        SELECT_MOVIE,
        SELECT_MOVIE_WAIT,
        CLOSE,
        CLOSE_MOVE,
        CLOSE_EXIT,
        GAME_SETUP,
        REVIEW_WAIT,
        NONE,
    }

    private GoogleAnalyticsV3 mGoogleAnalytics;
    private GameMainCtrl mGameMain;
    private SelectMenuCtrl mSelectMenu;
    private TextMesh mMenuTitle;
    private BottonCtrl mBack;
    private BottonCtrl[] mItem;
    private Animator mMoveCheck;
    private ScrollCtrl mScrollCtrl;
    private TextMesh mCrazyNo;
    private TextMesh mCrazyInfo;
    /// <summary>
    /// Chips in use for the current category; at most fifty, and OpenMenu sets it to 10, 20, 15 or
    /// 1.
    /// </summary>
    private int mItemMax = 50;
    private ERNUM mRnum = ERNUM.NONE;
    private SelectMenuCtrl.ETYPE mMenuMode;
    /// <summary>
    /// Group index chosen in SelectMenuCtrl; it is passed with the stage index to UserData and
    /// GameMainCtrl.
    /// </summary>
    private int mSelectID;
    /// <summary>
    /// Indexed by (int)SelectMenuCtrl.ETYPE to color each chip's level text and star sprite.
    /// </summary>
    public Color[] IconChipColor = new Color[5];
    public Sprite HoshiZero;
    public Sprite HoshiOne;
    public Sprite HoshiTwo;
    public Sprite HoshiFiv;
    public Sprite HoshiThr;
    public Sprite HoshiKey;
    public Sprite MovieKey;
    public Sprite StarKey;
    private int mSelectItem;
    /// <summary>
    /// Index of the chip whose stage is unlocked by watching an ad, or -1 when there is none; if
    /// several chips qualify, OpenMenu keeps the last one.
    /// </summary>
    private int mMovieView=-1;
    /// <summary>
    /// World position of the pressed chip at the moment it was chosen; the slide in
    /// SELECT_ITEM_WAIT starts from here.
    /// </summary>
    private Vector3 mSelectPos;
    /// <summary>
    /// Seconds into that slide, capped at 0.25.
    /// </summary>
    private float mMoveTime;

    /// <summary>
    /// Set by OnApplicationPause; REVIEW_WAIT needs a pause and then a resume before it moves on.
    /// </summary>
    private bool mPause;
    private bool mResume;
    private ERNUM mReviewRnum;

    void Start()
    {
        mGoogleAnalytics = GameObject.Find("GAv3").GetComponent<GoogleAnalyticsV3>();
        mGameMain = transform.parent.FindChild("GAME").GetComponent<GameMainCtrl>();
        mSelectMenu = transform.parent.FindChild("SELECT Menu").GetComponent<SelectMenuCtrl>();

        mMenuTitle = transform.FindChild("Stage Title").FindChild("Info").GetComponent<TextMesh>();
        mBack = mMenuTitle.transform.parent.FindChild("cancel").GetComponent<BottonCtrl>();
        mScrollCtrl = transform.FindChild("Stage Base").GetComponent<ScrollCtrl>();
        mCrazyNo = mScrollCtrl.transform.FindChild("crazy_no").GetComponent<TextMesh>();
        mCrazyNo.gameObject.SetActive(false);
        mCrazyInfo = mScrollCtrl.transform.FindChild("crazy_info").GetComponent<TextMesh>();
        mCrazyInfo.gameObject.SetActive(false);
        mCrazyInfo.text=Localize.GetMess("crazy_info");



                

        // All fifty chips are always cached in a grid of ten rows of five, spaced 1.22 apart, with
        // x running from -2.44 to 2.44 and the first row at y 1.22, z -1. Index 6, for example,
        // falls in row 1, column 1, at x -1.22, y 0.
        mItem = new BottonCtrl[50];
        Transform menu = transform.FindChild("Stage Base");
        Vector3 pos = new Vector3(0, 1.22f, -1);

        int num = 0;
        for (int py = 0; py < 10; py++)
        {
            pos.x = -2.44f;
            for (int px = 0; px < 5; px++)
            {
                if (num == mItemMax)
                {
                    break;
                }
                mItem[num] = menu.FindChild("Select chip " + (num + 1).ToString("D2")).GetComponent<BottonCtrl>();
                mItem[num].transform.localPosition = pos;
                // Labels are one-based and two digits wide, matching child names such as Select
                // chip 01.
                mItem[num].transform.FindChild("level").GetComponent<TextMesh>().text = (num + 1).ToString("D2");
                pos.x += 1.22f;
                num++;
            }
            pos.y -= 1.22f;
        }

    }

    void Update()
    {
        // While the crazy labels are shown, the number is rebuilt every frame from UTC time: hour
        // times 60 plus minute, plus day times 1440, plus month times 46080. 46080 is 32 times
        // 1440, so one month's range never overlaps the next, and the value changes each minute.
        if (mCrazyNo.gameObject.activeSelf)
        {
            mCrazyNo.text = "No." + (DateTime.UtcNow.Month * 46080 + DateTime.UtcNow.Day * 1440 + DateTime.UtcNow.Hour  * 60 + DateTime.UtcNow.Minute);
        }
        switch (mRnum)
        {
            // Starts the grid's entry animation and sets the scroll limit to the last chip's depth
            // minus 2.56, floored at zero. With fifty chips the last row is at -9.76, giving 7.2;
            // with twenty it is at -2.44, giving -0.12, which is clamped to 0.
            case ERNUM.OPEN:
                GetComponent<AnimatorCtrl>().StartIN(-1);
                Vector3 pos = new Vector3(3.2f, 0, 0);
                if (mItemMax != 0)
                {
                    pos.y = -mItem[mItemMax - 1].transform.localPosition.y - 2.56f;
                }
                pos.y = Mathf.Max(pos.y, 0);
                mScrollCtrl.EndPos = pos;
                mRnum = ERNUM.OPEN_MOVE;
                break;
            // Buttons come on only once this object's Animator reports Finish.
            case ERNUM.OPEN_MOVE:
                if (!GetComponent<Animator>().GetBool("Finish"))
                {
                    break;
                }
                GetComponent<BottonRootCtrl>().SetChildActive(true);
				mRnum = ERNUM.SELECT_WAIT;
                break;
            // Back wins over chip presses in the same frame. A press on the movie-locked chip goes
            // through the ad states, and any other pressed chip goes straight to the slide. Both
            // paths record the chip's world position and reset the slide timer.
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
						if (i == mMovieView)
						{
							mSelectItem = i;
							mSelectPos = mItem[mSelectItem].transform.position;
							mMoveTime = 0.0f;
							mRnum = ERNUM.SELECT_MOVIE;
						}
						else
						{
							mSelectItem = i;
                        	mSelectPos = mItem[mSelectItem].transform.position;
							mMoveTime = 0.0f;
							mRnum = ERNUM.SELECT_ITEM;
                        }
                        break;
                    }
                }
                break;
			// Shows the ad once, then waits in the next state while it plays.
			case ERNUM.SELECT_MOVIE:
				AdUnityAds.ShowAds();
				mRnum = ERNUM.SELECT_MOVIE_WAIT;
				break;
			// Buttons come back on whatever the result. Failed or Skipped returns to waiting for a
			// press; Finished records the view in UserData, turns the chip on and continues into
			// the same slide as a normal press.
			case ERNUM.SELECT_MOVIE_WAIT:
				if (AdUnityAds.IsShowAds())
				{
					break;
				}
				GetComponent<BottonRootCtrl>().SetChildActive(true);
				switch (AdUnityAds.GetResult())
				{
					case AdUnityAds.EResult.Failed:
						mRnum = ERNUM.SELECT_WAIT;
	                    break;
					case AdUnityAds.EResult.Skipped:
	                    mRnum = ERNUM.SELECT_WAIT;
	                    break;
					case AdUnityAds.EResult.Finished:
						// The category is cast to UserData.ESTAGE_TYPE by its int value.
						UserData.SetMovieView((UserData.ESTAGE_TYPE)mMenuMode, mSelectID, mSelectItem);
						mItem[mSelectItem].SetON(true);
						mItem[mSelectItem].CheckFlag = false;

						mScrollCtrl.Reset();
						mRnum = ERNUM.SELECT_ITEM;
						break;
				}
				break;
            // Buttons are turned off before the slide starts, so no other chip can be chosen while
            // it runs.
            case ERNUM.SELECT_ITEM:
				GetComponent<BottonRootCtrl>().SetChildActive(false);
				mRnum = ERNUM.SELECT_ITEM_WAIT;
                break;
            case ERNUM.SELECT_ITEM_WAIT:
				// Eases the chip from mSelectPos toward the GAME object's position while keeping
				// the chip's own z. The factor 1 - cos(t / 0.25 * pi / 2) rises from 0 to 1 over
				// 0.25 s; at 0.125 s it is about 0.29. The world-space difference from the current
				// position is added to localPosition.
				mMoveTime += Time.deltaTime;
				mMoveTime = Mathf.Min(0.25f, mMoveTime);
				Vector3 p = mGameMain.transform.position;
				p.z = mItem[mSelectItem].transform.position.z;
				Vector3 pos2 = Vector3.Lerp(mSelectPos, p, 1.0f - Mathf.Cos(mMoveTime / 0.25f * Mathf.PI/ 2.0f ));
				pos2 -= mItem[mSelectItem].transform.position;
				mItem[mSelectItem].transform.localPosition = mItem[mSelectItem].transform.localPosition + pos2;

                // The slide repeats every frame until the chip's SelectAnimator reports Finish,
                // which is then reset before the game is set up.
                if (!mItem[mSelectItem].SelectAnimator.GetComponent<Animator>().GetBool("Finish"))
                {
                    break;
                }
                mItem[mSelectItem].SelectAnimator.GetComponent<AnimatorCtrl>().ResetStart();
                mRnum = ERNUM.GAME_SETUP;
                break;
            // Turns off the buttons and plays the exit; the crazy labels are hidden only after the
            // exit finishes.
            case ERNUM.CLOSE:
				GetComponent<BottonRootCtrl>().SetChildActive(false);
                GetComponent<AnimatorCtrl>().StartOUT(-1);
                mRnum = ERNUM.CLOSE_MOVE;
                break;
            case ERNUM.CLOSE_MOVE:
                if (!GetComponent<Animator>().GetBool("Finish"))
                {
                    break;
                }
                mCrazyNo.gameObject.SetActive(false);
                mCrazyInfo.gameObject.SetActive(false);
                mRnum = ERNUM.CLOSE_EXIT;
                break;
            // Hands control back to the category list, which turns its buttons back on.
            case ERNUM.CLOSE_EXIT:
                mSelectMenu.ResumeMenu();
                mRnum = ERNUM.NONE;
                break;
            // Starts the chosen stage; this machine stays idle until ResumeGame or OpenMenu runs.
            case ERNUM.GAME_SETUP:
                mGameMain.OpenGame(mMenuMode, mSelectID,mSelectItem);
                mRnum = ERNUM.NONE;
                break;
            // Waits for both flags, which are cleared when the review prompt is accepted, so only
            // a pause and resume after that point count. UnlockSpecialLock then runs and the saved
            // state is restored.
            case ERNUM.REVIEW_WAIT:
                if (mPause == false)
                {
                    break;
                }
                if (mResume != true)
                {
                    break;
                }
                UserData.UnlockSpecialLock();
                mRnum = mReviewRnum;
                break;
        }
    }

	/// <summary>
	/// Start must already have run. Sets the chip count and title for the category and shows the
	/// crazy labels for CRAZY, then walks all fifty chip slots: unused slots are hidden, and used
	/// ones are placed on the grid and dressed from UserData.GetStarInfo.
	/// </summary>
	public void OpenMenu(SelectMenuCtrl.ETYPE type, int id)
    {
        // Logs the SelectStage screen to Google Analytics and sends it right away.
        mGoogleAnalytics.LogScreen("SelectStage");
        mGoogleAnalytics.DispatchHits();
        mMenuMode = type;
        mSelectID = id;

        gameObject.SetActive(true);
        Color32 IconBase = new Color32(33,149,242,255);
        switch (type)
        {
            case SelectMenuCtrl.ETYPE.TRANING:
                mItemMax = 10;
                mMenuTitle.text = Localize.GetMess("tr_t_" + id.ToString());
                IconBase = IconChipColor[(int)mMenuMode];
                break;
            case SelectMenuCtrl.ETYPE.CHALLENGE:
                mItemMax = 20;
                mMenuTitle.text = Localize.GetMess("ch_t_" + id.ToString());
                if (UserData.instance.CharengPurch[id] == false){
                    IconBase = IconChipColor[4];
                }
                break;
            case SelectMenuCtrl.ETYPE.SPECIAL:
                mItemMax = 15;
                mMenuTitle.text = Localize.GetMess("sp_t_" + id.ToString());
                if (UserData.instance.SpecialPurch[id] == false){
                    IconBase = IconChipColor[4];
                }

                break;
            case SelectMenuCtrl.ETYPE.CRAZY:
                mItemMax = 1;
                mMenuTitle.text = Localize.GetMess("cz_t_" + id.ToString());
                mCrazyNo.gameObject.SetActive(true);
                mCrazyInfo.gameObject.SetActive(true);
                break;
        }
		// Cleared so a movie lock from the previous open is not reused; the loop sets it again.
		mMovieView = -1;
        Vector3 pos = new Vector3(0, 1.22f, -1);
           bool toutchAnime = true;
             bool toutchChange = true;
        int num = 0;
        for (int py = 0; py < 10; py++)
        {
            pos.x = -2.44f;
            for (int px = 0; px < 5; px++)
            {
                // Chips beyond the count are hidden and skipped, but num still advances so every
                // slot index is visited.
                if (num >= mItemMax)
                {
                    mItem[num].gameObject.SetActive(false);
                    num += 1;
                    continue;
                }
                else
                {
                    mItem[num].gameObject.SetActive(true);
                }
                mItem[num].transform.localPosition = pos;
                mItem[num].transform.FindChild("level").GetComponent<TextMesh>().color = IconChipColor[(int)mMenuMode];

                SpriteRenderer renderer = mItem[num].transform.FindChild("star").GetComponent<SpriteRenderer>();

                // Negative results are locks. -3 sets both touch flags, -2 sets only TouchChange
                // and marks the chip as the ad unlock, and -1 clears both. The values 0, 1, 3, 5
                // and 7 pick star sprites with both flags on.
                switch (UserData.GetStarInfo((UserData.ESTAGE_TYPE)type, id, num))
                {
                    case -3:
                        renderer.sprite = StarKey;
                        toutchAnime = true;
                        toutchChange = true;
                    break;
                    case -2:
                        renderer.sprite = MovieKey;
                        toutchAnime = false;
                        toutchChange = true;
					    mMovieView = num;
                    break;
                    case -1:
                        renderer.sprite = HoshiKey;
                        toutchAnime = false;
                        toutchChange = false;
                    break;
                    case 0:
                        renderer.sprite = HoshiZero;
                        toutchAnime = true;
                        toutchChange = true;
                        break;
                    case 1:
                        renderer.sprite = HoshiOne;
                        toutchAnime = true;
                        toutchChange = true;
                        break;
                    case 3:
                        renderer.sprite = HoshiTwo;
                        toutchAnime = true;
                        toutchChange = true;
                        break;
                    case 5:
                        renderer.sprite = HoshiFiv;
                        toutchAnime = true;
                        toutchChange = true;
                        break;
                    case 7:
                        renderer.sprite = HoshiThr;
                        toutchAnime = true;
                        toutchChange = true;
                        break;

                }
                mItem[num].TouchAnime = toutchAnime;
                mItem[num].TouchChange = toutchChange;
                renderer.color = IconChipColor[(int)mMenuMode];

                pos.x += 1.22f;
                num += 1;
            }
            pos.y -= 1.22f;
        }
        // Resets the scroll offset; the OPEN state then sets its limit.
        mScrollCtrl.transform.localPosition = new Vector3(4.125f, 0, 0);
        mRnum = ERNUM.OPEN;

    }


    /// <summary>
    /// Reopens the grid for the same group so the stars are refreshed, then restores the scroll
    /// offset that OpenMenu reset. If the special lock is still on and the clear info for training
    /// group 1, stage 9, is not zero, a review dialog is shown.
    /// </summary>
    public void ResumeGame()
    {
        Vector3 nowPos = mScrollCtrl.transform.localPosition;
        OpenMenu(mMenuMode,mSelectID);
        mScrollCtrl.transform.localPosition = nowPos;
        if (UserData.IsSpecialUnlock() == false && UserData.GetClearInfo(UserData.ESTAGE_TYPE.TRANING, 1, 9) != 0)
        {
			DialogManager.Instance.SetLabel(Localize.GetMess("review_submit"), Localize.GetMess("review_cancel"), Localize.GetMess("review_cancel"));
            // On accept, the store page opens, both pause flags are cleared, and the current state
            // is saved in mReviewRnum before the machine enters REVIEW_WAIT.
            DialogManager.Instance.ShowSelectDialog(Localize.GetMess("review_title"), Localize.GetMess("review_training"), (bool result) => {
                if (result)
                {
					if (Admob.IsAmazon())
					{
						Application.OpenURL("amzn://apps/android?p=com.dravotia.color");
					}
					else
					{
                    	Application.OpenURL("market://details?id=com.dravotia.color");
					}
                    mPause = false;
                    mResume = false;
                    mReviewRnum = mRnum;
                    mRnum = ERNUM.REVIEW_WAIT;
                    
                }
            });

        }
    }
	/// <summary>
	/// Unity calls this with true when the app goes to the background and with false when it
	/// returns; the flags feed REVIEW_WAIT.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) 
	{
		if (pauseStatus)
		{
			mPause = true;
		}
		else
		{
	        mResume = true;
		}
	}

    /// <summary>
    /// Resets the entry animation to Wait IN, hides the grid and leaves the machine idle.
    /// </summary>
    public void CloseMenu()
    {
        GetComponent<AnimatorCtrl>().Play("Wait IN");
        gameObject.SetActive(false);
        mRnum = ERNUM.NONE;
    }
}
