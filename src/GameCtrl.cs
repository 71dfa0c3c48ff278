/*
 * Keeps its instance in a static so sound can be played from anywhere through the AudioSource and
 * SEData on the same object. Awake also records the persistent data folder with a trailing slash,
 * and PlaySE needs Awake to have run first.
 */
using UnityEngine;

public class GameCtrl : MonoBehaviour {
    public static string mWriteDataPath;

    private static GameCtrl mInstance;

    //---------------------------------------------------------------------.
    void Awake() {
        mInstance = this;
        mWriteDataPath = Application.persistentDataPath + "/";
    }

    //---------------------------------------------------------------------.
    public static void PlaySE(SEData.EID id) {
        mInstance.GetComponent<AudioSource>().PlayOneShot(mInstance.GetComponent<SEData>().Clip[(int)id]);
    }

    //---------------------------------------------------------------------.
    public static void PlayJGL(SEData.EID id) {
        PlaySE(id);
    }
};
