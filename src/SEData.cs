/*
 * Holds the sound clips, indexed by an EID's numeric value.
 */
using UnityEngine;

public class SEData : MonoBehaviour {
    public enum EID {
        SE_FLOOR_MOVE,
        JGL_CLEAR,
    };

    // clip by EID
    public AudioClip[] Clip;
};
