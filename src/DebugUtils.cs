/*
 * Two on-screen quip panels that share one PlayerPrefs key. DialogBlurb picks a random entry from
 * its array at Start, saves it under SelrelioQuip and draws it on each GUI pass.
 * ContinueDialogBlurb reads that key at its own Start and draws the stored text, so it shows the
 * first panel's pick only if a DialogBlurb has already started, in this run or an earlier one.
 */
using UnityEngine;

[System.Serializable]
public class DialogBlurb : MonoBehaviour {
    public GUIStyle textStyle;
    public string[] selrelioDialog;
    /// <summary>
    /// Chosen once at Start, so the same entry is drawn on every GUI pass.
    /// </summary>
    private int textIndex;
    private Rect guiArea;

    // Use this for initialization
    public virtual void Start() {
        guiArea = new Rect(15, 10, Screen.width-25, Screen.height/2);
        // Throws if selrelioDialog is empty, because Range(0, 0) returns 0.
        textIndex = Random.Range(0, selrelioDialog.Length);
        PlayerPrefs.SetString("SelrelioQuip", selrelioDialog[textIndex]);
    }

    public virtual void OnGUI() {
        GUILayout.BeginArea(guiArea);
        GUILayout.Label(selrelioDialog[textIndex], textStyle);
        GUILayout.EndArea();
    }
}

[System.Serializable]
public class ContinueDialogBlurb : MonoBehaviour {
    public GUIStyle textStyle;
    public string selrelioDialog;
    private Rect guiArea;

    // Use this for initialization
    public virtual void Start() {
        guiArea = new Rect(15, 10, Screen.width-25, Screen.height/2);
        selrelioDialog = PlayerPrefs.GetString("SelrelioQuip");
    }

    public virtual void OnGUI() {
        GUILayout.BeginArea(guiArea);
        GUILayout.Label(selrelioDialog, textStyle);
        GUILayout.EndArea();
    }
}
