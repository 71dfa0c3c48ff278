// Stand-in for the Google Analytics plug-in (GoogleAnalyticsV3, EventHitBuilder):
// the hits are kept, and DispatchHits writes them to the log.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour {
    private List<string> mHits = new List<string>();

    public void LogScreen(string title) {
        mHits.Add("Screen " + title);
    }

    public void LogEvent(EventHitBuilder builder) {
        mHits.Add("Event " + builder);
    }

    public void DispatchHits() {
        foreach (string hit in mHits) {
            Debug.Log("GA: " + hit);
        }
        mHits.Clear();
    }
}

public class EventHitBuilder {
    private string mCategory = "";
    private string mAction = "";
    private string mLabel = "";
    private long mValue;

    public EventHitBuilder SetEventCategory(string category) {
        mCategory = category;
        return this;
    }

    public EventHitBuilder SetEventAction(string action) {
        mAction = action;
        return this;
    }

    public EventHitBuilder SetEventLabel(string label) {
        mLabel = label;
        return this;
    }

    public EventHitBuilder SetEventValue(long value) {
        mValue = value;
        return this;
    }

    public override string ToString() {
        return mCategory + "/" + mAction + "/" + mLabel + "/" + mValue;
    }
}
