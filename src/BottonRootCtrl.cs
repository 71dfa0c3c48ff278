/*
 * Turns touch handling on or off for every BottonCtrl and ScrollCtrl under this object by walking
 * the hierarchy. Everything starts disabled in Start and stays inert until SetChildActive(true) is
 * called.
 */
using UnityEngine;

public class BottonRootCtrl : MonoBehaviour {
    //---------------------------------------------------------------------.
    void childActive(Transform transform, bool flag) {
        // GetComponentsInChildren covers this transform and all its descendants, so the recursion
        // below sets many components several times, always to the same flag.
        BottonCtrl[] bctrl = transform.GetComponentsInChildren<BottonCtrl>();
        if ( bctrl != null ) {
            for( int i = 0; i < bctrl.Length; i++ ) {
                bctrl[i].Button = flag;
            }
        }

        ScrollCtrl[] sctrl = transform.GetComponentsInChildren<ScrollCtrl>();
        if ( sctrl != null ) {
            for( int i = 0; i < sctrl.Length; i++ ) {
                // Scroll controls are switched through enabled, while buttons use their Button
                // field, which leaves their animations running.
                sctrl[i].enabled = flag;
            }
        }
        for( int i = 0; i < transform.childCount; i++ ) {
            childActive(transform.GetChild(i), flag);
        }
    }

    //---------------------------------------------------------------------.
    // Use this for initialization
    void Start () {
        childActive(transform, false);
	}
	
    //---------------------------------------------------------------------.
	// Update is called once per frame
	void Update () {
	
	}

    //---------------------------------------------------------------------.
    public void SetChildActive(bool flag) {
        childActive(transform, flag);
    }
}
