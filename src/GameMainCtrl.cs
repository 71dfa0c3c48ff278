/*
 * Runs one puzzle board session as a per-frame state machine in Update, keyed on mRnum: opening,
 * play, clear results, ad-gated hints and retries, sharing, closing, and a looping attract demo.
 * OpenGame and SetDemoMode are the entry points. Each loads or generates a board through
 * ColorGame, lays out the stage, and hands control to Update by setting mRnum. Most waiting states
 * poll an Animator's Finish flag on a block node, the title or a result sprite, and advance once
 * it is true. Button presses arrive as CheckFlag booleans on BottonCtrl components, which the
 * handling state clears before moving on. Clear results are stored in UserData as a bit mask (1
 * clear, 2 time star, 4 stroke star), and SetResultAnime and SetResultButton build the result
 * screen from that mask.
 */
using UnityEngine;

public class GameMainCtrl : MonoBehaviour {

	/// <summary>
	/// Resolved by name in Start. Play, retry, clear, movie and demo-loop events are logged through
	/// it and dispatched right away.
	/// </summary>
	GoogleAnalyticsV3 mGoogleAnalytics;

	/// <summary>
	/// Sibling component that supplies PanelColor, the colour table indexed for the side panels and
	/// the CLEAR letters.
	/// </summary>
	BlockInfo mBlockInfo;
	/// <summary>
	/// Sibling component that owns the board: loading or generating stages, timing, stroke counts,
	/// stars, trace playback and panel reset.
	/// </summary>
	ColorGame mColorGame;

	// set
	Transform			mGameTitle;
	MenuButtonCtrl		mMenuButton;
	SelectStageCtrl		mSelectStage;
	SelectMenuCtrl		mSelectMenu;
	/// <summary>
	/// Full-screen mask, shown only while paused, together with mTouchPause.
	/// </summary>
	GameObject			mFadeMASK;
	TextMesh			mTouchPause;
	/// <summary>
	/// Holds the in-game buttons and the time and stroke texts. Its BottonRootCtrl enables or
	/// disables all of its buttons at once.
	/// </summary>
	Transform			mPit;
	/// <summary>
	/// Local position of the pit's Button node, saved before sharing moves it away and put back in
	/// SHARE_MOVE.
	/// </summary>
	Vector3				mPitLocalPos;
	BottonCtrl			mHintBtn;
	BottonCtrl			mRetryBtn;
	BottonCtrl			mBackBtn;
	BottonCtrl			mPlayPauseBtn;
	BottonCtrl			mMenuBtn;
	TextMesh			mTextTime;
	TextMesh			mTextStroke;
	/// <summary>
	/// Hint button sprite used when the next hint needs an ad to be watched first.
	/// </summary>
	public Sprite		HintMove;
	/// <summary>
	/// Hint button sprite used when the next hint replays without an ad, because hint replays
	/// remain or movie skip is on.
	/// </summary>
	public Sprite		HintRetry;
	Transform			mColorPanel;
	TextMesh			mStageInfo;
	/// <summary>
	/// Six colour panels named panel_0 to panel_5. OpenGame shows the first mStageColors of them
	/// and hides the rest.
	/// </summary>
	SpriteRenderer[]	mPanel;
	Transform			mResult;
	GameObject			mStageLevel;
	GameObject			mStageNumber;
	/// <summary>
	/// One animator per letter of the CLEAR banner. mClearI, the last letter, is the one whose
	/// Finish flag gates GAME_CLEAR_IN.
	/// </summary>
	AnimatorCtrl		mClearC;
	AnimatorCtrl		mClearL;
	AnimatorCtrl		mClearE;
	AnimatorCtrl		mClearA;
	AnimatorCtrl		mClearR;
	AnimatorCtrl		mClearI;
	GameObject			mStarClear;
	GameObject			mStarTime;
	GameObject			mStarStroke;
	/// <summary>
	/// Parent of all result buttons. Its animator plays WAIT to show them, and setting its Start
	/// flag closes them.
	/// </summary>
	GameObject			mResBtnRoot;
	GameObject			mResRetryBtn;
	GameObject			mResNextBtn;
	GameObject			mResShopBtn;
	GameObject			mResNxMvBtn;
	GameObject			mResRtMvBtn;
	GameObject			mResMenuBtn;
	GameObject			mResSharBtn;
	GameObject			mResHintBtn;
	GameObject			mCopyright;

	/// <summary>
	/// Reused for every share; Init sets the message each time before the Share coroutine runs.
	/// </summary>
	ScreenShotShare     mScreenShotShare = new ScreenShotShare();

	// Status
	string				mFilename;
	/// <summary>
	/// Current stage category. OpenGame casts it from SelectMenuCtrl.ETYPE, so both enums must keep
	/// the same numeric values.
	/// </summary>
	UserData.ESTAGE_TYPE	mMenuMode;
	/// <summary>
	/// mSelectID and mSelectItem index the stage tables as [id, item]. The item is zero-based and
	/// is shown to the player as item + 1.
	/// </summary>
	int					mSelectID;
	int					mSelectItem;
	/// <summary>
	/// Number of colours on the board, which must not exceed the six panels. It is also the modulus
	/// for the panel colour order.
	/// </summary>
	int					mStageColors;
	int					mStageSize;
	/// <summary>
	/// Seed for generated boards. CRAZY restarts pass the same seed, so the same board comes back.
	/// </summary>
	int					mStageSeed;
	/// <summary>
	/// Colour offset, first read from the stage table and then replaced by
	/// ColorGame.GetColorIndex() after ResetGame.
	/// </summary>
	int					mColIdex;

	/// <summary>
	/// Hint progress for the current stage. -1 means no hint has been shown yet; otherwise it is
	/// the number of retrace replays left before a fresh ad-gated trace. Menu, next stage and close
	/// reset it to -1; retry does not.
	/// </summary>
	int                 mHintCount = -1;
	/// <summary>
	/// Countdown in seconds, used by the one-second pauses after a trace in the demo and hint
	/// states.
	/// </summary>
	float				mWaitTime;

	/// <summary>
	/// Index into the three demo tables. It is capped at 2, so from the third loop on the last
	/// entry repeats.
	/// </summary>
	int					mDemoStgCnt;
	/// <summary>
	/// Side length of the square demo board for each loop.
	/// </summary>
	int[]				mDemoStgSize = new int[] { 3, 4, 12 };
	/// <summary>
	/// Stroke limit passed to AutoCreate for each demo loop.
	/// </summary>
	int[]				mDemoStgStrk = new int[] { 10, 20, 999 };
	/// <summary>
	/// Extra vertical offset for the demo board in each loop, added to the parent offset in
	/// DEMO_SETUP.
	/// </summary>
	float[]				mDemoStgOffs = new float[] { -0.7f, -2.5f, 0.6f };

	/// <summary>
	/// States run by Update, grouped as open/close, demo loop, play and clear, ad-gated
	/// next/retry/hint, hint playback, and share. NONE idles.
	/// </summary>
	enum ERNUM
	{
		SETUP,

		OPEN,
		OPEN_MOVE,
		CLOSE,
		CLOSE_SHOP,
		CLOSE_MOVIE,
		CLOSE_MOVE,

		DEMO_SETUP,
		DEMO_READY,
		DEMO_MOVE,
		DEMO_MOVE_WAIT,
		DEMO_END,
		DEMO_EXIT,

		GAME_NEXT,
		GAME_NEXT_MV,
		GAME_RESTART,
		GAME_RESTART_MV,
		GAME_READY,
		GAME_MOVE,
		GAME_PAUSE,
		GAME_CLEAR,
		GAME_CLEAR_IN,
		GAME_CLEAR_STAR,
		GAME_CLEAR_MOVE,

		GAME_HINTE_MOVIE,
		GAME_HINTE_MOVIE_MOVE,

		NEXT_MOVIE_PLAY,
		NEXT_MOVIE_MOVE,

		RETRY_MOVIE_PLAY,
		RETRY_MOVIE_MOVE,

		HINTE_MOVIE_PLAY,
		HINTE_MOVIE_MOVE,
		HINTE_RESTART,
		HINTE_RESTART_MV,
		HINTE_PLAY,
		HINTE_PLAY_WAIT,

		SHARE_SNS,
		SHARE_MOVE,

		NONE
	};

	/// <summary>
	/// Current state. Update runs one case per frame, so a state set inside a case is handled on
	/// the next frame.
	/// </summary>
	ERNUM	mRnum = ERNUM.NONE;

	/// <summary>
	/// Set from outside to leave play. Update clears it and sets CLOSE before the switch, so the
	/// close runs in that same frame.
	/// </summary>
	public bool	GameExit;//ゲーム終了

	void Start()
	{
		mBlockInfo			= GetComponent<BlockInfo>();
		mColorGame			= GetComponent<ColorGame>();
		// GAv3 is searched for across the whole scene, not under this object.
		mGoogleAnalytics	= GameObject.Find("GAv3").GetComponent<GoogleAnalyticsV3>();

		mMenuButton = GameObject.Find("MENU Button").GetComponent<MenuButtonCtrl>();
		mSelectStage = GameObject.Find("SELECT Stage").GetComponent<SelectStageCtrl>();
		mSelectMenu = GameObject.Find("SELECT Menu").GetComponent<SelectMenuCtrl>();
		mFadeMASK = GameObject.Find("FadeMASK");
		mFadeMASK.SetActive(false);
		mTouchPause = GameObject.Find("Pause").GetComponent<TextMesh>();
		mTouchPause.gameObject.SetActive(false);

		// WAKU Top is looked up under this object's parent, so this component must keep that
		// parent.
		Transform	wk_trans = this.transform.parent.FindChild("WAKU Top");
		mGameTitle = wk_trans.FindChild("TITLE");

		//pit
        mPit = this.transform.FindChild("Pit").FindChild("Pit base");
		wk_trans = mPit.FindChild("Button");
		mHintBtn = wk_trans.FindChild("Hint").GetComponent<BottonCtrl>();
		mRetryBtn = wk_trans.FindChild("Retry").GetComponent<BottonCtrl>();
		mBackBtn = wk_trans.FindChild("Back").GetComponent<BottonCtrl>();
		mPlayPauseBtn = wk_trans.FindChild("Play Pause").GetComponent<BottonCtrl>();
		mMenuBtn = wk_trans.FindChild("Menu").GetComponent<BottonCtrl>();
		mTextTime = mPit.FindChild("time").GetComponent<TextMesh>();
		mTextStroke = mPit.FindChild("stroke").GetComponent<TextMesh>();

		mCopyright = mPit.parent.FindChild("Copyright").gameObject;
		mCopyright.SetActive(false);

		//color panel
		mColorPanel = this.transform.FindChild("Color Panel").FindChild("Panel base");
		mStageInfo = mColorPanel.FindChild("Stage info").GetComponent<TextMesh>();
		mPanel = new SpriteRenderer[6];
		for ( int ii = 0; ii <= 5; ii++ )
		{
			mPanel[ii] = mColorPanel.FindChild("panel_" + ii.ToString() ).GetComponent<SpriteRenderer>();
		}

		//result
		mResult = this.transform.FindChild("Result");
		mStageLevel		= mResult.FindChild("StageInfo").FindChild("level").gameObject;
		mStageNumber	= mResult.FindChild("StageInfo").FindChild("number").gameObject;
		mClearC			= mResult.FindChild("CLEAR").FindChild("C").FindChild("Clear - C").GetComponent<AnimatorCtrl>();
		mClearL			= mResult.FindChild("CLEAR").FindChild("L").FindChild("Clear - L").GetComponent<AnimatorCtrl>();
		mClearE			= mResult.FindChild("CLEAR").FindChild("E").FindChild("Clear - E").GetComponent<AnimatorCtrl>();
		mClearA			= mResult.FindChild("CLEAR").FindChild("A").FindChild("Clear - A").GetComponent<AnimatorCtrl>();
		mClearR			= mResult.FindChild("CLEAR").FindChild("R").FindChild("Clear - R").GetComponent<AnimatorCtrl>();
		mClearI			= mResult.FindChild("CLEAR").FindChild("!").FindChild("Clear - !").GetComponent<AnimatorCtrl>();
		mStarClear		= mResult.FindChild("Clear").FindChild("Star - clear").gameObject;
		mStarTime		= mResult.FindChild("Time").FindChild("Star - time").gameObject;
		mStarStroke		= mResult.FindChild("Stroke").FindChild("Star - stroke").gameObject;
		mResBtnRoot		= mResult.FindChild("Button").gameObject;
		mResRetryBtn	= mResult.FindChild("Button").FindChild("RetryBtn").FindChild("retry").gameObject;
		mResNextBtn		= mResult.FindChild("Button").FindChild("NextBtn").FindChild("play").gameObject;
		mResShopBtn		= mResult.FindChild("Button").FindChild("ShopBtn").FindChild("shop").gameObject;
		mResShopBtn.SetActive(false);
		mResNxMvBtn		= mResult.FindChild("Button").FindChild("NextMovieBtn").FindChild("movie").gameObject;
		mResRtMvBtn		= mResult.FindChild("Button").FindChild("RetryMovieBtn").FindChild("movie").gameObject;
		mResMenuBtn		= mResult.FindChild("Button").FindChild("MenuBtn").FindChild("menu").gameObject;
		mResSharBtn		= mResult.FindChild("Button").FindChild("ShareBtn").FindChild("share").gameObject;
		mResHintBtn		= mResult.FindChild("Button").FindChild("HintBtn").FindChild("hint").gameObject;
		// The result screen stays hidden until GAME_CLEAR turns it on.
		mResult.gameObject.SetActive(false);
	}

	/// <summary>
	/// Each frame refreshes the time and stroke texts, then runs the case for mRnum.
	/// </summary>
	void Update()
	{
		if ( GameExit )
		{
			GameExit = false;
			mRnum = ERNUM.CLOSE;
		}

		//score TextMeshをアライメント合わせるのに空白で補填する
		if ( mColorGame.GameTimeCount > mColorGame.GameTimeMax ) {
			mTextTime.text  = "<color=#f44336>" + string.Format("{0,4}", (int)mColorGame.GameTimeCount) + "</color>/" + ((int)mColorGame.GameTimeMax).ToString();
		}
		else {
			mTextTime.text = string.Format("{0,4}", (int)mColorGame.GameTimeCount) + "/" + ((int)mColorGame.GameTimeMax).ToString();
		}
		// Same formatting for strokes, which are already integers and need no cast.
		if ( mColorGame.GameStrokeCount > mColorGame.GameStrokeMax ) {
			mTextStroke.text = "<color=#f44336>" + string.Format("{0,4}", mColorGame.GameStrokeCount) + "</color>/" + mColorGame.GameStrokeMax.ToString();
		}
		else {
			mTextStroke.text = string.Format("{0,4}", mColorGame.GameStrokeCount) + "/" + mColorGame.GameStrokeMax.ToString();
		}

		switch ( mRnum ) {
		case ERNUM.NONE:
			break;

		case ERNUM.DEMO_SETUP:
			mColorGame.DemoMode = true;
			// Seed taken from the UTC clock, changing every minute. Example: month 3, day 5, 10:20
			// gives 3*46080 + 5*1440 + 10*60 + 20 = 146060.
			mStageSeed = System.DateTime.UtcNow.Month * 46080 + System.DateTime.UtcNow.Day * 1440 + System.DateTime.UtcNow.Hour * 60 + System.DateTime.UtcNow.Minute;
			// Square board of this loop's size, with all six colours.
			mColorGame.AutoCreate(mDemoStgSize[mDemoStgCnt], mDemoStgSize[mDemoStgCnt], 6, mStageSeed, mDemoStgStrk[mDemoStgCnt]);
			mColorGame.ResetGame();
			{
				float	offsetY;
				float 	stageOffsetY;

				// Shift by the negated parent local Y plus this loop's offset, then convert to
				// game-camera units using the ratio of orthographic sizes. Example: parent Y -2,
				// offset 0.6, sizes 5 and 10 give offsetY 2.6 and stageOffsetY 5.2.
				offsetY = -this.transform.parent.transform.localPosition.y + mDemoStgOffs[mDemoStgCnt];
				stageOffsetY = offsetY / Camera.main.orthographicSize * mColorGame.GetGameCamera().orthographicSize;
				mColorGame.SetStageOffsetY(stageOffsetY);
				// X centres the board. Y adds the leftover difference (offsetY - stageOffsetY),
				// -2.6 in the example, to half the board height.
				this.transform.FindChild("GAME_Stage").transform.localPosition = new Vector3(
					-mColorGame.GetStageWidth() * 0.5f, mColorGame.GetStageHeight() * 0.5f + (offsetY - stageOffsetY), 0.0f );
			}

			mRnum = ERNUM.DEMO_READY;
			break;

		case ERNUM.DEMO_READY:
			{
				string 		obj_name;
				Animator	anim;
				// Block nodes are named column_row. The last one, such as 3_3 on a 4x4 board, is
				// polled as the end of the board's intro animation.
				obj_name = string.Format("{0}_{1}", mColorGame.GetStageWidth() - 1, mColorGame.GetStageHeight() - 1 );
				anim = this.transform.FindChild("GAME_Stage").FindChild("BlockNode").FindChild(obj_name).gameObject.GetComponent<Animator>();
				if ( !anim.GetBool("Finish") )
					break;

				// Only the first demo loop passes true to DemoTrace.
				mColorGame.DemoTrace(( mDemoStgCnt == 0 ? true : false ));
				mDemoStgCnt = System.Math.Min( mDemoStgCnt + 1, 2 );

				mRnum = ERNUM.DEMO_MOVE;
			}
			break;

		case ERNUM.DEMO_MOVE:
			if ( mColorGame.IsTraceMove() )
				break;
			// The finished demo board stays on screen for one second before the next loop is
			// logged and built.
			mWaitTime = 1.0f;
			mRnum = ERNUM.DEMO_MOVE_WAIT;
			break;

		case ERNUM.DEMO_MOVE_WAIT:
			mWaitTime -= Time.deltaTime;
			if ( mWaitTime > 0.0f )
				break;
			mGoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Demo").SetEventAction("Looping"));
			mGoogleAnalytics.DispatchHits();
			mRnum = ERNUM.DEMO_SETUP;
			break;

		// Reached only through SetDemoMode(false). The panel reset starts here, and DEMO_EXIT
		// waits for block 0_0 to report Finish before resetting the game.
		case ERNUM.DEMO_END:
			mColorGame.PanelReset();
			mRnum = ERNUM.DEMO_EXIT;
			break;

		case ERNUM.DEMO_EXIT:
			{
				mColorGame.DemoMode = false;
				GameObject obj = this.transform.FindChild("GAME_Stage").FindChild("BlockNode").FindChild("0_0").gameObject;
				if ( !obj.GetComponent<Animator>().GetBool("Finish") )
					break;
				mColorGame.ResetGame();
				mRnum = ERNUM.NONE;
			}
			break;

		// OPEN waits one frame, then OPEN_MOVE closes the menus and enables the pit buttons.
		case ERNUM.OPEN:
			mRnum = ERNUM.OPEN_MOVE;
			break;

		case ERNUM.OPEN_MOVE:
			mMenuButton.CloseMenu();
			mSelectStage.CloseMenu();
			mSelectMenu.CloseMenu();
			//画面タッチの取りこぼしが稀にあるので直前にコールする
			mPit.GetComponent<BottonRootCtrl>().SetChildActive(true);
			mRnum = ERNUM.GAME_READY;
			break;

		// All three close reasons share the same teardown and differ only in how they are reached.
		case ERNUM.CLOSE_SHOP:
		case ERNUM.CLOSE_MOVIE:
		case ERNUM.CLOSE:
			//画面タッチの取りこぼしが稀にあるので直前にコールする
			mPit.GetComponent<BottonRootCtrl>().SetChildActive(false);
			mSelectStage.ResumeGame();
			mSelectMenu.ResumeGame();
			mGameTitle.GetComponent<AnimatorCtrl>().StartOUT(-1);
			mColorPanel.GetComponent<AnimatorCtrl>().StartOUT(-1);
			mPit.GetComponent<AnimatorCtrl>().StartOUT(-1);
			mColorGame.PanelReset();
			mRnum = ERNUM.CLOSE_MOVE;
			break;

		// The title's OUT animation gates the whole close. The board is reset and the result
		// screen hidden only after it finishes.
		case ERNUM.CLOSE_MOVE:
			if ( !mGameTitle.GetComponent<Animator>().GetBool("Finish") )
				break;
			mColorGame.ResetGame();
			mResult.gameObject.SetActive(false);
			mRnum = ERNUM.NONE;
			break;

		case ERNUM.GAME_NEXT:
			//画面タッチの取りこぼしが稀にあるので直前にコールする
			mPit.GetComponent<BottonRootCtrl>().SetChildActive(false);
			mGameTitle.GetComponent<AnimatorCtrl>().StartOUT(-1);
			mColorPanel.GetComponent<AnimatorCtrl>().StartOUT(-1);
			mPit.GetComponent<AnimatorCtrl>().StartOUT(-1);
			mColorGame.PanelReset();
			mRnum = ERNUM.GAME_NEXT_MV;
			break;

		// OpenGame sets mRnum to OPEN, but GAME_READY replaces it right after, so this path skips
		// the menu closing done in OPEN_MOVE.
		case ERNUM.GAME_NEXT_MV:
			if ( !mGameTitle.GetComponent<Animator>().GetBool("Finish") )
				break;
			mResult.gameObject.SetActive(false);
			// The next stage is mSelectItem + 1 within the same category and id.
			OpenGame( (SelectMenuCtrl.ETYPE)mMenuMode, mSelectID, mSelectItem + 1 );
			mRnum = ERNUM.GAME_READY;
			break;

		// Retry logs an event, hides the in-game hint button so GAME_MOVE evaluates it again, and
		// starts the panel reset.
		case ERNUM.GAME_RESTART:
 			mGoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Game").SetEventAction("Retry").SetEventLabel("Stg_" + mMenuMode.ToString() + "_" + mSelectID.ToString() + "_" + mSelectItem.ToString()));
			mGoogleAnalytics.DispatchHits();
			mColorGame.PanelReset();
			mHintBtn.gameObject.SetActive(false);
			mRnum = ERNUM.GAME_RESTART_MV;
			break;

		case ERNUM.GAME_RESTART_MV:
			{
				GameObject obj;
				// Wait for block 0_0's reset animation, then rebuild the same board: loaded from
				// file, or for CRAZY regenerated from the saved size, colours and seed.
				obj = this.transform.FindChild("GAME_Stage").FindChild("BlockNode").FindChild("0_0").gameObject;
				if ( !obj.GetComponent<Animator>().GetBool("Finish") )
					break;
				mResult.gameObject.SetActive(false);
				// Clears any pending pause press so the rebuilt game starts unpaused.
				mPlayPauseBtn.CheckFlag = false;
				if ( mMenuMode != UserData.ESTAGE_TYPE.CRAZY ) {
					mColorGame.LoadData( mFilename, mColIdex );
				} else {
					mColorGame.AutoCreate( mStageSize, mStageSize, mStageColors, mStageSeed, 0 );
				}
				mColorGame.ResetGame();
				mRnum = ERNUM.GAME_READY;
			}
			break;

		case ERNUM.GAME_READY:
			{
				string		obj_name;
				Animator	anim;
				// Waits for the last block's intro, as in DEMO_READY, before enabling buttons and
				// starting the clock.
				obj_name = string.Format("{0}_{1}", mColorGame.GetStageWidth() - 1, mColorGame.GetStageHeight() - 1 );
				anim = this.transform.FindChild("GAME_Stage").FindChild("BlockNode").FindChild(obj_name).gameObject.GetComponent<Animator>();
				if ( !anim.GetBool("Finish") )
					break;

				mPit.GetComponent<BottonRootCtrl>().SetChildActive(true);
                // UseMovieView runs before GetMovieView on every start. If the count is zero
                // afterwards, Retry is disabled and greyed out.
                UserData.UseMovieView(mMenuMode, mSelectID, mSelectItem);
				if ( UserData.GetMovieView(mMenuMode, mSelectID, mSelectItem) == 0 ) {
					mRetryBtn.Button = false;
					mRetryBtn.GetComponent<SpriteRenderer>().color = Color.gray;
				}
				else {
					mRetryBtn.Button = true;
					mRetryBtn.GetComponent<SpriteRenderer>().color = Color.white;
				}
				mColorGame.GameStart();

				// The CLEAR letters take the panel colour two steps past mColIdex. Example:
				// mColIdex 5 gives index (5 + 2) % 6 = 1.
				Color col = mBlockInfo.PanelColor[ (mColIdex + 2) % 6 ];
				mClearC.gameObject.GetComponent<SpriteRenderer>().color = col;
				mClearL.gameObject.GetComponent<SpriteRenderer>().color = col;
				mClearE.gameObject.GetComponent<SpriteRenderer>().color = col;
				mClearA.gameObject.GetComponent<SpriteRenderer>().color = col;
				mClearR.gameObject.GetComponent<SpriteRenderer>().color = col;
				mClearI.gameObject.GetComponent<SpriteRenderer>().color = col;

				mRnum = ERNUM.GAME_MOVE;
			}
			break;

		case ERNUM.GAME_MOVE:
			// The hint button is only evaluated while it is hidden. Once shown, it stays until a
			// retry or a new stage hides it.
			if ( mHintBtn.gameObject.activeSelf == false ) {
				//２回目評価
				if ( ( mColorGame.IsStrokeStar() == false && mColorGame.IsTimeStar() == false ) || mHintCount != -1 || UserData.GetAllUnlock() == true ) {
					if ( AdUnityAds.IsReadyShowAds() == true ) {
						mHintBtn.gameObject.SetActive(true);
						mHintBtn.Button = true;
                        float tr_rate;

						// HintMove means the press plays an ad first; HintRetry means it goes
						// straight to playback. The label shows the trace rate with one decimal,
						// "x 2.0" before any hint.
						if ( mHintCount <= 0 && UserData.IsMovieSkip() == false ) {
							tr_rate = (mHintCount == -1) ? 2.0f : mColorGame.GetTraceRate(true);
							mHintBtn.GetComponent<SpriteRenderer>().sprite = HintMove;
						} else {
							if ( mHintCount <= 0 ) {
								tr_rate = (mHintCount == -1) ? 2.0f : mColorGame.GetTraceRate(true);
							} else {
								tr_rate = mColorGame.GetTraceRate(false);
							}
							mHintBtn.GetComponent<SpriteRenderer>().sprite = HintRetry;
						}
						mHintBtn.transform.FindChild("Base").FindChild("Info").GetComponent<TextMesh>().text = string.Format("x {0:0.0}", tr_rate );
					}
				}
			}
			// A clear takes priority over every button. The else-if chain handles at most one
			// press per frame.
			if ( mColorGame.IsGameClear() )
			{
				mColorGame.GameFinish();
				GameCtrl.PlayJGL( SEData.EID.JGL_CLEAR );
				mRnum = ERNUM.GAME_CLEAR;
			}
			else if ( mMenuBtn.CheckFlag )
			{
				mMenuBtn.CheckFlag = false;
				mHintCount = -1;
				mRnum = ERNUM.CLOSE;
			}
			else if ( mHintBtn.CheckFlag )
			{
				mHintBtn.CheckFlag = false;
				// With no replays left and movie skip off, an ad is shown. Otherwise the ad is
				// bypassed: SetResultOK is called and the result-handling state is entered without
				// ShowAds.
				if ( mHintCount <= 0 && UserData.IsMovieSkip() == false ) {
					mRnum = ERNUM.GAME_HINTE_MOVIE;
				} else {
					AdUnityAds.SetResultOK();
					mRnum = ERNUM.GAME_HINTE_MOVIE_MOVE;
				}
			}
			else if ( mRetryBtn.CheckFlag )
			{
				mRetryBtn.CheckFlag = false;
				mRnum = ERNUM.GAME_RESTART;
			}
			else if ( mBackBtn.CheckFlag )
			{
				mBackBtn.CheckFlag = false;
				// Back undoes one stroke and stays in GAME_MOVE.
				mColorGame.BackOneStroke();
			}
			else if ( mPlayPauseBtn.CheckFlag )
			{
				// Pause holds while the play/pause flag stays set. GAME_PAUSE resumes once the
				// flag is cleared, so the same button toggles.
				mColorGame.PauseFlag = true;
				mRetryBtn.Button = false;
				mMenuBtn.Button = false;
				mBackBtn.Button = false;
                mHintBtn.Button = false;
				mTouchPause.gameObject.SetActive(true);
				mFadeMASK.SetActive(true);
				mRnum = ERNUM.GAME_PAUSE;
			}
			break;

		case ERNUM.GAME_CLEAR:
			mResult.gameObject.SetActive(true);
			//画面タッチの取りこぼしが稀にあるので直前にコールする
			mPit.GetComponent<BottonRootCtrl>().SetChildActive(false);
			// The result screen opens with its buttons disabled until the star animations finish.
			mResult.GetComponent<BottonRootCtrl>().SetChildActive(false);
			if ( mMenuMode != UserData.ESTAGE_TYPE.CRAZY ) {
				// Regular stages show a two-digit, one-based number (item 4 shows 05). CRAZY shows
				// its seed instead.
				mStageNumber.GetComponent<TextMesh>().text = Localize.GetMess("stage") + " " + (mSelectItem + 1).ToString("D2");
			} else {
				mStageNumber.GetComponent<TextMesh>().text = "No. " + mStageSeed.ToString();
			}
			SetResultAnime( "WAIT" );
			mRnum = ERNUM.GAME_CLEAR_IN;
			break;

		case ERNUM.GAME_CLEAR_IN:
			if ( !mClearI.GetComponent<Animator>().GetBool("Finish") )
				break;

			// st is the mask saved before this clear. The clear star's effect plays whenever bit 1
			// was missing; the time and stroke effects play only if missing before and earned now.
			// Example: st 1 with a time star now plays only the time effect.
			int st = UserData.GetClearInfo( mMenuMode, mSelectID, mSelectItem );
			if ( ( st & 1 ) != 1 )
				mStarClear.GetComponent<AnimatorCtrl>().Play("EFF WAIT");
			if ( ( st & 2 ) != 2 )
				if ( mColorGame.IsTimeStar() )
					mStarTime.GetComponent<AnimatorCtrl>().Play("EFF WAIT");
			if ( ( st & 4 ) != 4 )
				if ( mColorGame.IsStrokeStar() )
					mStarStroke.GetComponent<AnimatorCtrl>().Play("EFF WAIT");
			// SetClearStar writes this run's mask after the comparison above. The analytics value
			// is the earlier mask, st.
			SetClearStar();
			mGoogleAnalytics.LogScreen("GamePlay_Result");
			mGoogleAnalytics.LogEvent(
				new EventHitBuilder().SetEventCategory("Game").SetEventAction("Clear")
				.SetEventLabel("Stg_" + mMenuMode.ToString() + "_" + mSelectID.ToString() + "_" + mSelectItem.ToString())
				.SetEventValue(st));
			mGoogleAnalytics.DispatchHits();

			mRnum = ERNUM.GAME_CLEAR_STAR;
			break;

		// All three star animators must report Finish before the result buttons become active.
		case ERNUM.GAME_CLEAR_STAR:
			if ( !mStarClear.GetComponent<Animator>().GetBool("Finish") )
				break;
			if ( !mStarTime.GetComponent<Animator>().GetBool("Finish") )
				break;
			if ( !mStarStroke.GetComponent<Animator>().GetBool("Finish") )
				break;
			mResult.GetComponent<BottonRootCtrl>().SetChildActive(true);
			SetResultButton( "WAIT" );
			mRnum = ERNUM.GAME_CLEAR_MOVE;
			break;

		// Menu, next, and a finished next-stage ad reset mHintCount to -1. Retry, shop, retry-ad
		// and the hint paths keep it.
		case ERNUM.GAME_CLEAR_MOVE:
			if ( mResMenuBtn.GetComponent<BottonCtrl>().CheckFlag )
			{
				mResMenuBtn.GetComponent<BottonCtrl>().CheckFlag = false;
				SetResultAnime( "CLOSE" );
				SetResultButton( "CLOSE" );
				mHintCount = -1;
				mRnum = ERNUM.CLOSE;
			}
			else if ( mResRetryBtn.GetComponent<BottonCtrl>().CheckFlag )
			{
				mResRetryBtn.GetComponent<BottonCtrl>().CheckFlag = false;
				SetResultAnime( "CLOSE" );
				SetResultButton( "CLOSE" );
				mRnum = ERNUM.GAME_RESTART;
			}
			else if ( mResNextBtn.GetComponent<BottonCtrl>().CheckFlag )
			{
				mResNextBtn.GetComponent<BottonCtrl>().CheckFlag = false;
				SetResultAnime( "CLOSE" );
				SetResultButton( "CLOSE" );
				mHintCount = -1;
				mRnum = ERNUM.GAME_NEXT;
			}
			else if ( mResShopBtn.GetComponent<BottonCtrl>().CheckFlag )
			{
				mResShopBtn.GetComponent<BottonCtrl>().CheckFlag = false;
				SetResultAnime( "CLOSE" );
				SetResultButton( "CLOSE" );
				mRnum = ERNUM.CLOSE_SHOP;
			}
			else if ( mResNxMvBtn.GetComponent<BottonCtrl>().CheckFlag )
			{
				mResNxMvBtn.GetComponent<BottonCtrl>().CheckFlag = false;
				mRnum = ERNUM.NEXT_MOVIE_PLAY;
				// Touch input is switched off for the ad and switched back on once the ad state
				// sees that the ad has ended.
				GameObject.Find("GameCtrl").GetComponent<TouchMng>().mOff = true;
			}
			else if ( mResRtMvBtn.GetComponent<BottonCtrl>().CheckFlag )
			{
				mResRtMvBtn.GetComponent<BottonCtrl>().CheckFlag = false;
				mRnum = ERNUM.RETRY_MOVIE_PLAY;
				GameObject.Find("GameCtrl").GetComponent<TouchMng>().mOff = true;
			}
			else if ( mResSharBtn.GetComponent<BottonCtrl>().CheckFlag )
			{
				mResSharBtn.GetComponent<BottonCtrl>().CheckFlag = false;
				mRnum = ERNUM.SHARE_SNS;
				mResult.FindChild("Button").localScale = Vector3.zero;
				mPitLocalPos = mPit.FindChild("Button").localPosition;
				mPit.FindChild("Button").localPosition = new Vector3( 0.0f, 100.0f, 0.0f );
				mCopyright.SetActive(true);
				GameObject.Find("GameCtrl").GetComponent<TouchMng>().mOff = true;
			}
			else if ( mResHintBtn.GetComponent<BottonCtrl>().CheckFlag )
			{
				mResHintBtn.GetComponent<BottonCtrl>().CheckFlag = false;
				if ( mHintCount <= 0 && UserData.IsMovieSkip() == false ) {
					mRnum = ERNUM.HINTE_MOVIE_PLAY;
				} else {
					AdUnityAds.SetResultOK();
					mRnum = ERNUM.HINTE_MOVIE_MOVE;
				}
				GameObject.Find("GameCtrl").GetComponent<TouchMng>().mOff = true;
			}
			break;

		case ERNUM.GAME_PAUSE:
			// Resumes once the play/pause flag is cleared, re-enabling the buttons and reapplying
			// the movie-view rule to Retry.
			if ( !mPlayPauseBtn.CheckFlag )
			{
				mColorGame.PauseFlag = false;
				mMenuBtn.Button = true;
				mBackBtn.Button = true;
                mHintBtn.Button = true;
				mTouchPause.gameObject.SetActive(false);
				mFadeMASK.SetActive(false);
				if ( UserData.GetMovieView(mMenuMode, mSelectID, mSelectItem) == 0 ) {
					mRetryBtn.Button = false;
				}
				else {
					mRetryBtn.Button = true;
				}
				mRnum = ERNUM.GAME_MOVE;
			}
			break;

	    case ERNUM.NEXT_MOVIE_PLAY:
			// Starts the ad; the next state polls until it ends.
			AdUnityAds.ShowAds();
			mRnum = ERNUM.NEXT_MOVIE_MOVE;
			break;

		// Failed and Skipped return to the result screen with nothing changed. Finished records a
		// movie view and advances to the next stage.
		case ERNUM.NEXT_MOVIE_MOVE:
			if ( AdUnityAds.IsShowAds() )
				break;
			GameObject.Find("GameCtrl").GetComponent<TouchMng>().mOff = false;
			switch ( AdUnityAds.GetResult() ) {
			case AdUnityAds.EResult.Failed:
				mRnum = ERNUM.GAME_CLEAR_MOVE;
				break;
			case AdUnityAds.EResult.Skipped:
				mRnum = ERNUM.GAME_CLEAR_MOVE;
				break;
			case AdUnityAds.EResult.Finished:
				UserData.SetMovieView( mMenuMode, mSelectID, mSelectItem + 1 );
				SetResultAnime( "CLOSE" );
				SetResultButton( "CLOSE" );
				mHintCount = -1;
				mRnum = ERNUM.GAME_NEXT;
				break;
			}
			break;

		case ERNUM.RETRY_MOVIE_PLAY:
			AdUnityAds.ShowAds();
			mRnum = ERNUM.RETRY_MOVIE_MOVE;
			break;

		// Same result handling as the next-stage ad, but Finished retries the current stage and
		// keeps mHintCount.
		case ERNUM.RETRY_MOVIE_MOVE:
			if ( AdUnityAds.IsShowAds() )
				break;
			GameObject.Find("GameCtrl").GetComponent<TouchMng>().mOff = false;
			switch ( AdUnityAds.GetResult() ) {
			case AdUnityAds.EResult.Failed:
				mRnum = ERNUM.GAME_CLEAR_MOVE;
				break;
			case AdUnityAds.EResult.Skipped:
				mRnum = ERNUM.GAME_CLEAR_MOVE;
				break;
			case AdUnityAds.EResult.Finished:
			    UserData.SetMovieView( mMenuMode, mSelectID, mSelectItem + 1 );
			    SetResultAnime( "CLOSE" );
			    SetResultButton( "CLOSE" );
				mRnum = ERNUM.GAME_RESTART;
				break;
			}
			break;

		case ERNUM.HINTE_MOVIE_PLAY:
			AdUnityAds.ShowAds();
			{
				long value;
				// The analytics value is 50 before any hint, otherwise the trace rate times ten,
				// truncated. Example: a rate of 1.57 gives 15.
				value = ( mHintCount == -1 ) ? 50 : (long)( mColorGame.GetTraceRate(true) * 10.0f );
    			mGoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Game").SetEventAction("Movie").SetEventLabel("Result_Hinte").SetEventValue(value));
    			mGoogleAnalytics.DispatchHits();
			}
			mRnum = ERNUM.HINTE_MOVIE_MOVE;
			break;

		case ERNUM.HINTE_MOVIE_MOVE:
			if ( AdUnityAds.IsShowAds() )
				break;
			GameObject.Find("GameCtrl").GetComponent<TouchMng>().mOff = false;
			switch ( AdUnityAds.GetResult() ) {
			case AdUnityAds.EResult.Failed:
				mRnum = ERNUM.GAME_CLEAR_MOVE;
				break;
			case AdUnityAds.EResult.Skipped:
				mRnum = ERNUM.GAME_CLEAR_MOVE;
				break;
			case AdUnityAds.EResult.Finished:
				UserData.SetMovieView( mMenuMode, mSelectID, mSelectItem + 1 );
				SetResultAnime( "CLOSE" );
				SetResultButton( "CLOSE" );
    			// Finished resets the board and disables the pit buttons. HINTE_RESTART then
    			// rebuilds the board for the trace.
    			mColorGame.PanelReset();
    			mPit.GetComponent<BottonRootCtrl>().SetChildActive(false);
				mRnum = ERNUM.HINTE_RESTART;
				break;
			}
			break;

		// Same rebuild as GAME_RESTART_MV, but it continues to the trace instead of to play.
		case ERNUM.HINTE_RESTART:
			{
				GameObject obj;
				obj = this.transform.FindChild("GAME_Stage").FindChild("BlockNode").FindChild("0_0").gameObject;
				if ( !obj.GetComponent<Animator>().GetBool("Finish") )
					break;
				mResult.gameObject.SetActive(false);
				mPlayPauseBtn.CheckFlag = false;
				if ( mMenuMode != UserData.ESTAGE_TYPE.CRAZY ) {
					mColorGame.LoadData( mFilename, mColIdex );
				} else {
					mColorGame.AutoCreate( mStageSize, mStageSize, mStageColors, mStageSeed, 0 );
				}
				mColorGame.ResetGame();
				mRnum = ERNUM.HINTE_RESTART_MV;
			}
			break;

		case ERNUM.HINTE_RESTART_MV:
			{
				string		obj_name;
				Animator	anim;
    			obj_name = string.Format("{0}_{1}", mColorGame.GetStageWidth() - 1, mColorGame.GetStageHeight() - 1 );
    			anim = this.transform.FindChild("GAME_Stage").FindChild("BlockNode").FindChild(obj_name).gameObject.GetComponent<Animator>();
    			if ( !anim.GetBool("Finish") )
    				break;
    			// From -1, the sequence is StartTrace(true) to 2, ReTrace to 1, ReTrace to 0, then
    			// StartTrace(false) back to 2. The count therefore decides both the trace kind and
    			// whether the next hint needs an ad.
    			if ( mHintCount == -1 ) {
    				mColorGame.StartTrace(true);
    				mHintCount = 2;
    			} else if ( mHintCount == 0 ) {
    				mColorGame.StartTrace(false);
    				mHintCount = 2;
    			} else {
    				mColorGame.ReTrace();
    				mHintCount--;
    			}
				mRnum = ERNUM.HINTE_PLAY;
			}
			break;

		case ERNUM.HINTE_PLAY:
			if ( mColorGame.IsTraceMove() )
				break;
			// After the trace ends, wait one second, then go through GAME_RESTART so the player
			// replays the same board.
			mRnum = ERNUM.HINTE_PLAY_WAIT;
			mWaitTime = 1.0f;
			break;

		case ERNUM.HINTE_PLAY_WAIT:
			mWaitTime -= Time.deltaTime;
			if ( mWaitTime > 0.0f )
				break;
			mRnum = ERNUM.GAME_RESTART;
			break;

		// In-game counterpart of HINTE_MOVIE_PLAY, logged with a different event label.
		case ERNUM.GAME_HINTE_MOVIE:
			AdUnityAds.ShowAds();
			{
				long value;
				value = ( mHintCount == -1 ) ? 50 : (long)( mColorGame.GetTraceRate(true) * 10.0f );
    			mGoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Game").SetEventAction("Movie").SetEventLabel("Hinte").SetEventValue(value));
    			mGoogleAnalytics.DispatchHits();
			}
			mRnum = ERNUM.GAME_HINTE_MOVIE_MOVE;
			break;

		case ERNUM.GAME_HINTE_MOVIE_MOVE:
			if ( AdUnityAds.IsShowAds() )
				break;
			GameObject.Find("GameCtrl").GetComponent<TouchMng>().mOff = false;
			switch ( AdUnityAds.GetResult() ) {
			// Failure or skip here returns to play rather than to the result screen.
			case AdUnityAds.EResult.Failed:
				mRnum = ERNUM.GAME_MOVE;
				break;
			case AdUnityAds.EResult.Skipped:
				mRnum = ERNUM.GAME_MOVE;
				break;
			case AdUnityAds.EResult.Finished:
				UserData.SetMovieView( mMenuMode, mSelectID, mSelectItem + 1 );
				SetResultAnime( "CLOSE" );
				SetResultButton( "CLOSE" );
    			mColorGame.PanelReset();
    			mPit.GetComponent<BottonRootCtrl>().SetChildActive(false);
				mRnum = ERNUM.HINTE_RESTART;
				break;
			}
			break;

		case ERNUM.SHARE_SNS:
			{
				// スコアータグ作成 
				string tagtime = string.Format("{0,4}", (int)mColorGame.GameTimeCount) + "/" + ((int)mColorGame.GameTimeMax).ToString();
				string tagstroke = string.Format("{0,4}", mColorGame.GameStrokeCount) + "/" + mColorGame.GameStrokeMax.ToString();
				// The message is "COLOR" followed by the level and stage texts, then time and
				// stroke formatted as in-game, then a blank line.
				string tag = "COLOR  " + mStageLevel.GetComponent<TextMesh>().text + "  " + mStageNumber.GetComponent<TextMesh>().text
					+"\n"+"Time:" + tagtime + "  Stroke:" + tagstroke + "\n\n";//スコアタグ作成

				mScreenShotShare.Init("http://color.example", tag );
				// Share runs as a coroutine; SHARE_MOVE polls IsMove until it ends.
				StartCoroutine(mScreenShotShare.Share());	//スクショ＋シェア実行
				mRnum = ERNUM.SHARE_MOVE;
			}
			break;

		case ERNUM.SHARE_MOVE:
			if ( mScreenShotShare.IsMove() ) {
				//処理中
			} else {
				///シェア実行後	
				GameObject.Find("GameCtrl").GetComponent<TouchMng>().mOff = false;
				mResult.FindChild("Button").localScale = Vector3.one;
				mPit.FindChild("Button").localPosition = mPitLocalPos;
				mCopyright.SetActive(false);
				mRnum = ERNUM.GAME_CLEAR_MOVE;
			}
			break;
		}
	}

	// クリアー状態保存
	void SetClearStar()
	{
	    // Mask for this run: 1 for clearing, plus 2 for the time star and 4 for the stroke star.
	    // Example: time star only gives 3. It is passed to UserData for the current stage.
	    int value = 1;
	    if (mColorGame.IsTimeStar()) value |= 2;
	    if (mColorGame.IsStrokeStar()) value |= 4;
		UserData.SetClearInfo( mMenuMode, mSelectID, mSelectItem, value );
	}

	/// <summary>
	/// WAIT sets up the result display, with stars already saved shown through StarTrueSetup. CLOSE
	/// disables the result buttons and sets Start on every result animator.
	/// </summary>
	void SetResultAnime( string name )
	{
		switch ( name ) {
		case "WAIT":
			{
				int st = UserData.GetClearInfo( mMenuMode, mSelectID, mSelectItem );
				mStageLevel.GetComponent<AnimatorCtrl>().Play( name );
				mStageNumber.GetComponent<AnimatorCtrl>().Play( name );
				mClearC.Play(name);
				mClearL.Play(name);
				mClearE.Play(name);
				mClearA.Play(name);
				mClearR.Play(name);
				mClearI.Play(name);
				if ( ( st & 1 ) == 1 )
					mStarClear.GetComponent<AnimatorCtrl>().Play("StarTrueSetup");
				else
					mStarClear.GetComponent<AnimatorCtrl>().Play( name );
				if ( ( st & 2 ) == 2 )
					mStarTime.GetComponent<AnimatorCtrl>().Play("StarTrueSetup");
				else
					mStarTime.GetComponent<AnimatorCtrl>().Play( name );
				if ( ( st & 4 ) == 4 )
					mStarStroke.GetComponent<AnimatorCtrl>().Play("StarTrueSetup");
				else
					mStarStroke.GetComponent<AnimatorCtrl>().Play( name );
			}
			break;

		case "CLOSE":
			mResult.GetComponent<BottonRootCtrl>().SetChildActive(false);
			mStageLevel.GetComponent<Animator>().SetBool("Start", true);
			mStageNumber.GetComponent<Animator>().SetBool("Start", true);
			mClearC.GetComponent<Animator>().SetBool("Start", true);
			mClearL.GetComponent<Animator>().SetBool("Start", true);
			mClearE.GetComponent<Animator>().SetBool("Start", true);
			mClearA.GetComponent<Animator>().SetBool("Start", true);
			mClearR.GetComponent<Animator>().SetBool("Start", true);
			mClearI.GetComponent<Animator>().SetBool("Start", true);
			mStarClear.GetComponent<Animator>().SetBool("Start", true);
			mStarTime.GetComponent<Animator>().SetBool("Start", true);
			mStarStroke.GetComponent<Animator>().SetBool("Start", true);
			// Zeroing the mask means a CRAZY stage shows no earlier stars the next time it is
			// cleared.
			if ( mMenuMode == UserData.ESTAGE_TYPE.CRAZY ) {
				UserData.SetClearInfo( mMenuMode, mSelectID, mSelectItem, 0 );
			}
			break;
		}

	}

	/// <summary>
	/// WAIT chooses which result buttons appear and plays the button root's WAIT animation. CLOSE
	/// only sets the root's Start flag.
	/// </summary>
	void SetResultButton( string name )
	{
		switch ( name ) {
		case "WAIT":
			{
				mResMenuBtn.SetActive(true);
				mResSharBtn.SetActive(true);
				int	clear_st;
	    		clear_st = 1;
	    		if ( mColorGame.IsTimeStar() ) clear_st |= 2;
	    		if ( mColorGame.IsStrokeStar() ) clear_st |= 4;
	    		// A value of 7 means all three stars were earned this run, so no hint is offered.
	    		// Otherwise the hint button appears only if an ad is ready, labelled and styled as
	    		// in GAME_MOVE.
	    		if ( clear_st != 7 ) {
	    			//２回目評価
	    			if ( AdUnityAds.IsReadyShowAds() == true ) {
        				float	tr_rate;
        				if ( mHintCount <= 0 && UserData.IsMovieSkip() == false ) {
        					tr_rate = (mHintCount == -1) ? 2.0f : mColorGame.GetTraceRate(true);
        					mResHintBtn.GetComponent<SpriteRenderer>().sprite = HintMove;
        				} else {
        					if ( mHintCount <= 0 ) {
        						tr_rate = (mHintCount == -1) ? 2.0f : mColorGame.GetTraceRate(true);
        					} else {
        						tr_rate = mColorGame.GetTraceRate(false);
        					}
        					mResHintBtn.GetComponent<SpriteRenderer>().sprite = HintRetry;
        				}
        				mResHintBtn.transform.FindChild("Base").FindChild("Info").GetComponent<TextMesh>().text = string.Format("x {0:0.0}", tr_rate );
						mResHintBtn.SetActive(true);
					} else {
						mResHintBtn.SetActive(false);
					}
	    		} else {
					mResHintBtn.SetActive(false);
				}
	    		// With no movie views left, Retry is replaced by the ad-gated retry button, which
	    		// appears only when an ad is ready.
	    		if ( UserData.GetMovieView(mMenuMode, mSelectID, mSelectItem) == 0 ) {
				    mResRetryBtn.SetActive(false);
					if ( AdUnityAds.IsReadyShowAds() == true ) {
						mResRtMvBtn.SetActive(true);
					} else {
						mResRtMvBtn.SetActive(false);
					}
				}
				else {
				    mResRetryBtn.SetActive(true);
				    mResRtMvBtn.SetActive(false);
				}
				// CheckNextStage returns -1 for the last stage: the ad-gated next button shows if
				// an ad is ready, otherwise shop. It returns -9999 for a locked stage, hiding all
				// three. Any other value shows plain Next.
				switch ( UserData.CheckNextStage(mMenuMode, mSelectID, mSelectItem) ) {
				case -1://最終ステージ
				    mResNextBtn.SetActive(false);
					if ( AdUnityAds.IsReadyShowAds() == true ) {
						mResShopBtn.SetActive(false);
						mResNxMvBtn.SetActive(true);
					} else {
						mResShopBtn.SetActive(true);
						mResNxMvBtn.SetActive(false);
					}
					break;
				case -9999://ロック中
				    mResNextBtn.SetActive(false);
    				mResShopBtn.SetActive(false);
					mResNxMvBtn.SetActive(false);
					break;
				default:
				    mResNextBtn.SetActive(true);
    				mResShopBtn.SetActive(false);
					mResNxMvBtn.SetActive(false);
					break;
				}
				mResBtnRoot.GetComponent<AnimatorCtrl>().Play( name );
			}
			break;

		case "CLOSE":
			mResBtnRoot.GetComponent<Animator>().SetBool("Start", true);
			break;
		}
	}

	/// <summary>
	/// Entry point for play. Loads the chosen stage's limits and board, resets the game, colours
	/// the panels, positions the board and sets OPEN so Update takes over. GAME_NEXT_MV also calls
	/// it with the next item.
	/// </summary>
	public void OpenGame( SelectMenuCtrl.ETYPE type, int id, int num )
	{
		this.gameObject.SetActive(true);

		// Relies on SelectMenuCtrl.ETYPE and UserData.ESTAGE_TYPE having matching numeric values.
		mMenuMode = (UserData.ESTAGE_TYPE)type;
		mSelectID = id;
		mSelectItem = num;
		mGoogleAnalytics.LogScreen("GamePlay_" + mMenuMode.ToString() + "_" + mSelectID.ToString() + "_" + mSelectItem.ToString());
		mGoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Game").SetEventAction("Play")
			.SetEventLabel("Stg_" + mMenuMode.ToString() + "_" + mSelectID.ToString() + "_" + mSelectItem.ToString()));
		mGoogleAnalytics.DispatchHits();

		// The hint button starts hidden so that GAME_MOVE decides whether to show it.
		mHintBtn.gameObject.SetActive(false);

		mGameTitle.GetComponent<AnimatorCtrl>().StartIN(-1);
		mColorPanel.GetComponent<AnimatorCtrl>().StartIN(1);
		mPit.GetComponent<AnimatorCtrl>().StartIN(2);
		switch ( mMenuMode ) {
		// Regular categories read the file name, colour offset and limits from their table at [id,
		// num] and load the board from file. CRAZY instead generates a square board from a clock
		// seed.
		case UserData.ESTAGE_TYPE.TRANING:
			mStageLevel.GetComponent<TextMesh>().text = Localize.GetMess("tr_t_" + id);
			mStageInfo.text = Localize.GetMess("tr_g_" + id);
			mStageColors = UserData.TraningStageColNum[id];
			mFilename = UserData.instance.mTraningStage[id,num].mFileName;
			mColIdex = UserData.instance.mTraningStage[id,num].mColorIndex;
			mColorGame.GameTimeMax = UserData.instance.mTraningStage[id,num].mTimeLimit;
			mColorGame.GameStrokeMax = UserData.instance.mTraningStage[id,num].mStrokeLimit;
			mColorGame.LoadData( mFilename, mColIdex );
			break;
		case UserData.ESTAGE_TYPE.CHARENG:
			mStageLevel.GetComponent<TextMesh>().text = Localize.GetMess("ch_t_" + id);
			mStageInfo.text = Localize.GetMess("ch_g_" + id);
			mStageColors = UserData.CharengStageColNum[id];
			mFilename = UserData.instance.mCharengStage[id,num].mFileName;
			mColIdex = UserData.instance.mCharengStage[id,num].mColorIndex;
			mColorGame.GameTimeMax = UserData.instance.mCharengStage[id,num].mTimeLimit;
			mColorGame.GameStrokeMax = UserData.instance.mCharengStage[id,num].mStrokeLimit;
			mColorGame.LoadData( mFilename, mColIdex );
			break;
		case UserData.ESTAGE_TYPE.SPECIAL:
			mStageLevel.GetComponent<TextMesh>().text = Localize.GetMess("sp_t_" + id);
			mStageInfo.text = Localize.GetMess("sp_g_" + id);
			mStageColors = UserData.SpecialStageColNum[id];
			mFilename = UserData.instance.mSpecialStage[id,num].mFileName;
			mColIdex = UserData.instance.mSpecialStage[id,num].mColorIndex;
			mColorGame.GameTimeMax = UserData.instance.mSpecialStage[id,num].mTimeLimit;
			mColorGame.GameStrokeMax = UserData.instance.mSpecialStage[id,num].mStrokeLimit;
			mColorGame.LoadData( mFilename, mColIdex );
			break;
		case UserData.ESTAGE_TYPE.CRAZY:
			mStageLevel.GetComponent<TextMesh>().text = Localize.GetMess("cz_t_" + id);
			mStageInfo.text = Localize.GetMess("cz_g_" + id);
			mStageColors = UserData.CrazyStageColNum[id];
			mStageSize = UserData.CrazyStageSize[id];
			mStageSeed = System.DateTime.UtcNow.Month * 46080 + System.DateTime.UtcNow.Day * 1440 + System.DateTime.UtcNow.Hour * 60 + System.DateTime.UtcNow.Minute;
			mFilename = UserData.instance.mCrazyStage[id,num].mFileName;
			mColorGame.GameTimeMax = UserData.instance.mCrazyStage[id,num].mTimeLimit;
			mColorGame.GameStrokeMax = UserData.instance.mCrazyStage[id,num].mStrokeLimit;
			mColorGame.AutoCreate( mStageSize, mStageSize, mStageColors, mStageSeed, 0 );
			break;
		}
		mPlayPauseBtn.CheckFlag = false;
		mColorGame.ResetGame();
		
		// The board's actual colour offset, read after ResetGame, sets the panel order.
		mColIdex = mColorGame.GetColorIndex();
		for ( int ii = 0; ii < mStageColors; ii++ ) {
			mPanel[ii].gameObject.SetActive(true);
			// Panels run backwards from the offset, modulo the colour count. Example: offset 1
			// with 4 colours gives indices 1, 0, 3, 2 for panels 0 to 3; panels 4 and 5 are
			// hidden.
			mPanel[ii].color = mBlockInfo.PanelColor[ (mColIdex + mStageColors - ii) % mStageColors ];
		}
		for ( int ii = mStageColors; ii <= 5; ii++ ) {
			mPanel[ii].gameObject.SetActive(false);
		}
		mTextTime.text   = string.Format("{0,4}", (int)mColorGame.GameTimeCount ) + "/" + ((int)mColorGame.GameTimeMax).ToString();
		mTextStroke.text = string.Format("{0,4}", mColorGame.GameStrokeCount   ) + "/" + mColorGame.GameStrokeMax.ToString();

		{
			float	offsetY;
			float 	stageOffsetY;
			// Same layout as in DEMO_SETUP, but without a per-loop offset.
			offsetY = -this.transform.parent.transform.localPosition.y;
			stageOffsetY = offsetY / Camera.main.orthographicSize * mColorGame.GetGameCamera().orthographicSize;
			mColorGame.SetStageOffsetY(stageOffsetY);
			this.transform.FindChild("GAME_Stage").transform.localPosition = new Vector3(
				-mColorGame.GetStageWidth() * 0.5f, mColorGame.GetStageHeight() * 0.5f + (offsetY - stageOffsetY), 0.0f );
		}

		mRnum = ERNUM.OPEN;
	}

	/// <summary>
	/// true activates this object and starts the demo loop at DEMO_SETUP. false ends it through
	/// DEMO_END, which resets the panels and waits before returning to NONE.
	/// </summary>
	public void SetDemoMode(bool mode)
	{
		if (mode) {
			this.gameObject.SetActive(true);
			mRnum = ERNUM.DEMO_SETUP;
		} else {
			mRnum = ERNUM.DEMO_END;
		}
	}
}
