/*
 * Plays Animator states after a delay counted in 0.05-second steps, and raises the Animator's
 * Finish bool 0.25 seconds after the state starts. Update plays the Start state when the
 * Animator's Start bool turns true. It then advances a timer scaled by Animator.speed. setState
 * arms that timer, and mTime below zero means nothing is pending.
 */
using UnityEngine;

public class AnimatorCtrl : MonoBehaviour {
    public int Type;

    // one wait step and one clip, in seconds at Animator.speed 1
    private const float STEP_TIME = 0.05f;
    private const float CLIP_TIME = 0.25f;

    private Animator mAnimator;
    private string mState;
    private float mWait;
    private float mTime = -1.0f;
    private bool mStart;

    //---------------------------------------------------------------------.
    // found on first use: new panels are played before their Start
    private Animator GetAnimator() {
        if ( mAnimator == null ) {
            mAnimator = this.gameObject.GetComponent<Animator>();
        }
        return mAnimator;
    }

    //---------------------------------------------------------------------.
    void Update() {
        Animator anim = GetAnimator();
        bool start = anim.GetBool("Start");
        if ( start && !mStart ) {
            setState("Start", 0);
        }
        mStart = start;

        if ( mTime < 0.0f ) {
            return;
        }
        float old = mTime;
        mTime += Time.deltaTime * anim.speed;
        // Fires once, on the frame the timer crosses the wait. A zero wait was already played in
        // setState, and old < mWait is false then, so it is not replayed. StartIN(3) at speed 1
        // plays at 0.15 s and sets Finish at 0.40 s.
        if ( old < mWait && mTime >= mWait ) {
            anim.Play(mState);
        }
        if ( mTime >= mWait + CLIP_TIME ) {
            mTime = -1.0f;
            anim.SetBool("Finish", true);
        }
    }

    //---------------------------------------------------------------------.
    private void setState(string state, int wait) {
        GetAnimator().SetBool("Finish", false);
        mState = state;
        mWait = Mathf.Max(wait, 0) * STEP_TIME;
        mTime = 0.0f;
        if ( mWait <= 0.0f ) {
            // mAnimator is already set by the GetAnimator call above.
            mAnimator.Play(state);
        }
    }

    //---------------------------------------------------------------------.
    public void Play(string state) {
        setState(state, state == "IN Wait" ? Type : 0);
    }

    //---------------------------------------------------------------------.
    public void StartIN(int wait) {
        setState("IN", wait);
    }

    //---------------------------------------------------------------------.
    public void StartOUT(int wait) {
        setState("OUT", wait);
    }

    //---------------------------------------------------------------------.
    public void ResetStart() {
        GetAnimator().SetBool("Start", false);
        GetAnimator().SetBool("Finish", false);
        mStart = false;
    }
};
