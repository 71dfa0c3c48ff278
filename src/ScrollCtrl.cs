/*
 * Scrolls its object vertically by dragging. Each held frame moves it by the finger's world-space
 * change since the last frame.
 */
using UnityEngine;

public class ScrollCtrl : MonoBehaviour {
    public Vector3 EndPos;

    private bool mDrag;
    private float mTouchY;

    //---------------------------------------------------------------------.
    // while a touch is held, follow the finger between 0 and EndPos.y
    void Update() {
        if ( !TouchMng.IsTouch() ) {
            mDrag = false;
            return;
        }
        float y = ScreenSizeUtility.GetPosY(TouchMng.GetPosY());
        // The first touched frame only records the finger, so there is no jump. For example, y 1.0
        // and a 0.3 upward drag give 1.3, which is then clamped to [0, EndPos.y].
        if ( mDrag ) {
            Vector3 v = this.transform.localPosition;
            v.y = Mathf.Min(Mathf.Max(v.y + y - mTouchY, 0.0f), EndPos.y);
            this.transform.localPosition = v;
        }
        mDrag = true;
        mTouchY = y;
    }

    //---------------------------------------------------------------------.
    public void Reset() {
        mDrag = false;
    }
};
