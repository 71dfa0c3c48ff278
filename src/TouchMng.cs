/*
 * Wraps mouse button 0 as a touch through one static instance set in Awake. The static calls need
 * that Awake to have run.
 */
using UnityEngine;

public class TouchMng : MonoBehaviour {
    public bool mOff;

    private static TouchMng mInstance;

    //---------------------------------------------------------------------.
    void Awake() {
        mInstance = this;
    }

    //---------------------------------------------------------------------.
    // held
    public static bool IsTouch() {
        // mOff blocks touches for IsTouch and IsTouchTrigger only; the position calls still report
        // the pointer.
        return !mInstance.mOff && Input.GetMouseButton(0);
    }

    //---------------------------------------------------------------------.
    // pressed this frame
    public static bool IsTouchTrigger() {
        // True only on the press frame, while IsTouch stays true for as long as the button is
        // held.
        return !mInstance.mOff && Input.GetMouseButtonDown(0);
    }

    //---------------------------------------------------------------------.
    public static float GetPosX() {
        // Gives screen pixels, which ScreenSizeUtility converts to world units.
        return Input.mousePosition.x;
    }

    //---------------------------------------------------------------------.
    public static float GetPosY() {
        return Input.mousePosition.y;
    }

    //---------------------------------------------------------------------.
    public static float TouchPosX() {
        return GetPosX();
    }

    //---------------------------------------------------------------------.
    public static float TouchPosY() {
        return GetPosY();
    }
};
