/*
 * Converts screen pixels to world units through Camera.main, and provides small interpolation
 * helpers.
 */
using UnityEngine;

public static class ScreenSizeUtility {
    //---------------------------------------------------------------------.
    // screen pixel to world
    public static float GetPosX(float x) {
        return Camera.main.ScreenToWorldPoint(new Vector3(x, 0, 0)).x;
    }

    //---------------------------------------------------------------------.
    public static float GetPosY(float y) {
        return Camera.main.ScreenToWorldPoint(new Vector3(0, y, 0)).y;
    }

    //---------------------------------------------------------------------.
    public static float GetAspect() {
        // Height over width, so a 1080 by 1920 portrait screen gives about 1.78.
        return (float)Screen.height / Screen.width;
    }

    //---------------------------------------------------------------------.
    public static float Lerp(float a, float b, float t) {
        // Not clamped: a t above 1 or below 0 extrapolates.
        return a + (b - a) * t;
    }

    //---------------------------------------------------------------------.
    // eases out
    public static float LerpDecel(float a, float b, float t) {
        // At t 0.5 this gives 1 - 0.25 = 0.75 of the way, so motion is fast at first and slows
        // toward b.
        return Lerp(a, b, 1.0f - (1.0f - t) * (1.0f - t));
    }
};
