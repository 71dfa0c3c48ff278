using UnityEngine;

public class ClearAnime : MonoBehaviour {

    private float mTime;
    private Animation mAnime;

    // Use this for initialization
    void Start () {
        mAnime = this.gameObject.GetComponent<Animation>();
        // The first play comes after a random 3–20 s. The delay is drawn again after each play, so
        // copies do not play in step.
        mTime = Random.Range(3.0f, 20.0f);
	}
	
	// Update is called once per frame
	void Update () {
        mTime -= Time.deltaTime;
        if ( mTime <= 0.0f ) {
            mTime = Random.Range(3.0f, 20.0f);
            mAnime.Play();
        }
	}
}
