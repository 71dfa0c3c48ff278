/*
 * A sprite button is polled every frame in Update. Its scale is animated by the state machine in
 * mANum: it grows while pressed, shrinks on release, and wobbles after a tap. A press counts only
 * if it begins on the sprite, and it becomes a tap only if released while still over it. A tap
 * sets mTouchFlag for that frame alone, and callers read it through IsTouch. With TouchChange set,
 * a tap also toggles CheckFlag and swaps between SpriteOFF and SpriteON. Start must run before
 * Update, SetON or SetOFF, because it fetches the renderer and the base scale.
 */
using UnityEngine;

public class BottonCtrl : MonoBehaviour {
    /// <summary>
    /// When false, touch input is ignored and IsTouch stays false, but animations already running
    /// still play.
    /// </summary>
    public bool Button = true;
    /// <summary>
    /// Optional corners of a world-space rectangle, upper-left and lower-right. A new press is
    /// accepted only inside it, or anywhere if either corner is null.
    /// </summary>
    public GameObject BegTouchView;
    public GameObject EndTouchView;

    public bool TouchAnime;
    public bool TouchChange;
    /// <summary>
    /// Extra seconds spent in CHANGE_WAIT after the wobble, while IsMove still reports true.
    /// </summary>
    public float ChangeWait;
    public float AnimeAddScale = 0.25f;

    /// <summary>
    /// When set, a press is cancelled once the touch drifts more than about 0.32 units from where
    /// it began (squared distance 0.1), so dragging never yields a tap.
    /// </summary>
    public bool Scroll;
    public Sprite SpriteOFF;
    public Sprite SpriteON;

    public GameObject TouchAnimator;
    private Animator mTouchAnimator;

    public GameObject SelectAnimator;
    private Animator mSelectAnimator;

    public bool CheckFlag;

    public SEData.EID SoundType;

    private enum EANI_NUM {
        NONE = 0,
        ACTIVE,
        ACTIVE_SETUP,
        ACTIVE_MOVE,
        ACTIVE_WAIT,
        ACTIVE_END,
        CHANGE,
        CHANGE_MOVE,
        CHANGE_WAIT,
    }
    private EANI_NUM mANum;
    private SpriteRenderer mRender;
    private float mTime;
    /// <summary>
    /// Base scale captured in Start; every animation multiplies its x and y and leaves z unchanged.
    /// </summary>
    private Vector3 mScale;

    private bool mTouchFlag;
    /// <summary>
    /// True while a press that began on this sprite is still being tracked.
    /// </summary>
    private bool mBegTouch;
    private Vector3 mTouchPos;
    private Vector3 mStartPos;

    //---------------------------------------------------------------------.
    void Start() {
        if(TouchAnimator) {
            mTouchAnimator = TouchAnimator.GetComponent<Animator>();
        }
        if(SelectAnimator) {
            mSelectAnimator = SelectAnimator.GetComponent<Animator>();
        }
        mANum = EANI_NUM.NONE;
        mRender = this.gameObject.GetComponent<SpriteRenderer>();
        if( SpriteOFF ) {
            mRender.sprite = SpriteOFF;
        }
        mTime = 0.0f;
        mTouchFlag = false;
        mBegTouch = false;
        mTouchPos = new Vector3();
        mStartPos = new Vector3();
        mScale = this.transform.localScale;
    }

    //---------------------------------------------------------------------.
    void Update() {
        switch ( mANum ) {
        case EANI_NUM.ACTIVE:
            // ACTIVE waits 0.1 seconds in ACTIVE_SETUP before growing, so a brief touch barely
            // animates.
            mTime = 0.0f;
            mANum = EANI_NUM.ACTIVE_SETUP;
            break;
        case EANI_NUM.ACTIVE_SETUP:
            mTime += Time.deltaTime;
            if( mTime < 0.1f ) {
                break;
            }
            mANum = EANI_NUM.ACTIVE_MOVE;
            if(mTouchAnimator) {
                mTouchAnimator.SetBool("Start", true);
            }
            break;
        case EANI_NUM.ACTIVE_MOVE:
            // The grow step takes 0.2 seconds: mTime rises by 5 per second, and scale reaches 1 +
            // 0.25 = 1.25 with the default AnimeAddScale.
            mTime += Time.deltaTime * 5.0f;
            if ( mTime >= 1.0f ) {
                mTime = 1.0f;
                mANum = EANI_NUM.ACTIVE_WAIT;
            }
            {
                float scale = 1.0f + AnimeAddScale * mTime;
                Vector3 v = this.transform.localScale;
                v.x = mScale.x * scale;
                v.y = mScale.y * scale;
                this.transform.localScale = v;
            }
            break;
        case EANI_NUM.ACTIVE_WAIT:
            break;
        case EANI_NUM.ACTIVE_END:
            // The shrink starts from whatever mTime the grow reached, so an early release shrinks
            // from a partial size.
            mTime -= Time.deltaTime * 5.0f;
            if ( mTime <= 0.0f ) {
                mTime = 0.0f;
                mANum = EANI_NUM.NONE;
            }
            {
                float scale = 1.0f + AnimeAddScale * mTime;
                Vector3 v = this.transform.localScale;
                v.x = mScale.x * scale;
                v.y = mScale.y * scale;
                this.transform.localScale = v;
            }
            break;
        case EANI_NUM.CHANGE:
            mTime = 0.0f;
            mANum = EANI_NUM.CHANGE_MOVE;
            if(mSelectAnimator) {
                mSelectAnimator.SetBool("Start", true);
            }
            break;
        case EANI_NUM.CHANGE_MOVE:
            mTime += Time.deltaTime * 3.0f;
            if ( mTime >= 1.0f ) {
                mTime = 1.0f;
                mANum = EANI_NUM.CHANGE_WAIT;
            }
            {
                // The wobble takes a third of a second. At mTime 0 the factor is (1+1)*1 = 2,
                // giving scale 1.5 by default. At mTime 1/3 the cosine is -1, giving scale 1. At
                // mTime 1 the factor is 0, leaving the base scale.
                float scale = 1.0f + AnimeAddScale * ((1.0f + Mathf.Cos(3.0f*Mathf.PI*mTime))*(1.0f-mTime));
                Vector3 v = this.transform.localScale;
                v.x = mScale.x * scale;
                v.y = mScale.y * scale;
                this.transform.localScale = v;
            }
            break;
        case EANI_NUM.CHANGE_WAIT:
            mTime += Time.deltaTime;
            // mTime enters at 1.0 from CHANGE_MOVE, hence the subtraction before comparing with
            // ChangeWait.
            if ( mTime - 1.0f >= ChangeWait ) {
                mANum = EANI_NUM.NONE;
            }
            break;
        }

        if( Button ) {
            // Cleared every frame, so a tap is visible to IsTouch for exactly one frame.
            mTouchFlag = false;
            if ( mBegTouch == true ) {
                if ( TouchMng.IsTouch() ) {
                    mTouchPos.x = ScreenSizeUtility.GetPosX(TouchMng.GetPosX());
                    mTouchPos.y = ScreenSizeUtility.GetPosY(TouchMng.GetPosY());
                    if(Scroll) {
                        Vector3 sa = mTouchPos - mStartPos;
                        if (sa.sqrMagnitude > 0.1f ) {
                            mBegTouch = false;
                            mANum = EANI_NUM.ACTIVE_END;
                            // Returning skips the bounds test below, so a drag-cancelled press can
                            // never become a tap.
                            return;
                        }
                    }
                } else {
                    // The finger is up, and mTouchPos still holds its last held position, so the
                    // bounds test below decides whether this release is a tap.
                    mBegTouch = false;
                    mANum = EANI_NUM.ACTIVE_END;
                }
                Bounds v = mRender.bounds;
                if ( v.Contains( mTouchPos ) ) {
                    if ( TouchMng.IsTouch() ) {
                        // The grow restarts only from NONE or the states after ACTIVE_WAIT, so
                        // re-entering the sprite while held does not reset a grow in progress.
                        if ( mANum > EANI_NUM.ACTIVE_WAIT || mANum == EANI_NUM.NONE ) {
                            mANum = EANI_NUM.ACTIVE;
                        }
                    } else {
                        mTouchFlag = true;
                        if ( TouchChange ) {
                            // XOR flips the check state. The false argument swaps the sprite
                            // without starting the wobble, which TouchAnime triggers separately.
                            CheckFlag ^= true;
                            if ( CheckFlag ) {
                                SetON(false);
                            } else {
                                SetOFF(false);
                            }
                        }
                        if ( TouchAnime ) {
                            GameCtrl.PlaySE(SoundType);
                            mANum = EANI_NUM.CHANGE;
                        }
                    }
                } else {
                    // Leaving the sprite while held only shrinks it, since mBegTouch stays true
                    // and coming back restarts the grow. A release outside the sprite ends the
                    // press with no tap.
                    mANum = EANI_NUM.ACTIVE_END;
                }
            } else if ( TouchMng.IsTouchTrigger() ) {
                float tpx = ScreenSizeUtility.GetPosX(TouchMng.GetPosX());
                float tpy = ScreenSizeUtility.GetPosY(TouchMng.GetPosY());
                bool flag = false;
                if( BegTouchView == null || EndTouchView == null ) {
                    flag = true;
                } else if( tpx > BegTouchView.transform.position.x
                    && tpx < EndTouchView.transform.position.x
                    && tpy < BegTouchView.transform.position.y
                    && tpy > EndTouchView.transform.position.y )    {
                    flag = true;
                }
                if ( flag ) {
                    mStartPos.x = mTouchPos.x = tpx;
                    mStartPos.y = mTouchPos.y = tpy;
                    // The z comes from the sprite bounds, because Bounds.Contains tests all three
                    // axes and a screen touch has no depth of its own.
                    mStartPos.z = mTouchPos.z = mRender.bounds.center.z;
                    if ( mRender.bounds.Contains( mTouchPos ) ) {
                        mBegTouch = true;
                        mANum = EANI_NUM.ACTIVE;
                    }
                }
            }
        } else {
            mTouchFlag = false;
        }
    }

    //---------------------------------------------------------------------.
    public void SetSelectAnimator(GameObject obj) {
        mSelectAnimator = obj.GetComponent<Animator>();
    }

    //---------------------------------------------------------------------.
    public bool IsCheck() {
        return CheckFlag;
    }

    //---------------------------------------------------------------------.
    public bool IsTouch() {
        return mTouchFlag;
    }

    //---------------------------------------------------------------------.
    public void SetON(bool anime) {
        if( SpriteON ) {
            mRender.sprite = SpriteON;
        }
        if(anime) {
            mANum = EANI_NUM.CHANGE;
        }
        CheckFlag = true;
    }

    //---------------------------------------------------------------------.
    public void SetOFF(bool anime) {
        if( SpriteOFF ) {
            mRender.sprite = SpriteOFF;
        }
        if(anime) {
            mANum = EANI_NUM.CHANGE;
        }
        CheckFlag = false;
    }

    //---------------------------------------------------------------------.
    public void SetNONE() {
        // Shrinks only when some animation is active; the press tracking in mBegTouch is left as
        // it is.
        if(mANum != EANI_NUM.NONE) {
            mANum = EANI_NUM.ACTIVE_END;
        }
    }

    //---------------------------------------------------------------------.
    public bool IsMove() {
        // Also true while held at full size in ACTIVE_WAIT and during the ChangeWait pause.
        return mANum != EANI_NUM.NONE;
    }
};
