/*
 * Runs the title menu. On its first frame it closes both select screens and shows itself with the
 * game in demo mode; afterwards it watches its mode buttons. A tapped button hides the menu's
 * buttons, ends demo mode and opens the level list for that mode, with the button's index becoming
 * the SelectMenuCtrl.ETYPE value.
 */
using UnityEngine;

public class MenuButtonCtrl : MonoBehaviour {
    private BottonCtrl[] mButton;
    private GameMainCtrl mGameMain;
    private SelectMenuCtrl mSelectMenu;
    private SelectStageCtrl mSelectStage;
    private bool mFirst = true;

    //---------------------------------------------------------------------.
    void Start() {
        // GAME, SELECT Menu and SELECT Stage are looked up as siblings, through this object's
        // parent.
        mGameMain = transform.parent.FindChild("GAME").GetComponent<GameMainCtrl>();
        mSelectMenu = transform.parent.FindChild("SELECT Menu").GetComponent<SelectMenuCtrl>();
        mSelectStage = transform.parent.FindChild("SELECT Stage").GetComponent<SelectStageCtrl>();
        // one button a mode, named as SelectMenuCtrl.ETYPE
        mButton = new BottonCtrl[(int)SelectMenuCtrl.ETYPE.NUM];
        for ( int i = 0; i < mButton.Length; i++ ) {
            mButton[i] = transform.FindChild(((SelectMenuCtrl.ETYPE)i).ToString()).GetComponent<BottonCtrl>();
        }
    }

    //---------------------------------------------------------------------.
    void Update() {
        if ( mFirst ) {
            mFirst = false;
            mSelectMenu.CloseMenu();
            mSelectStage.CloseMenu();
            OpenMenu();
            // Returns so that button checks begin only on the next frame.
            return;
        }
        for ( int i = 0; i < mButton.Length; i++ ) {
            if ( mButton[i].IsCheck() ) {
                // The flag is cleared first so the same tap is not handled again next frame. The
                // break handles at most one button a frame.
                mButton[i].CheckFlag = false;
                GetComponent<BottonRootCtrl>().SetChildActive(false);
                mGameMain.SetDemoMode(false);
                mSelectMenu.OpenMenu((SelectMenuCtrl.ETYPE)i);
                break;
            }
        }
    }

    //---------------------------------------------------------------------.
    public void OpenMenu() {
        gameObject.SetActive(true);
        GetComponent<BottonRootCtrl>().SetChildActive(true);
        mGameMain.SetDemoMode(true);
    }

    //---------------------------------------------------------------------.
    public void CloseMenu() {
        gameObject.SetActive(false);
    }

    //---------------------------------------------------------------------.
    public void ResumeGame() {
        gameObject.SetActive(true);
        GetComponent<AnimatorCtrl>().StartIN(0);
    }
};
