using UnityEngine;

public class NewsScreen : MonoBehaviour {

    WWW mWWW;

	// Use this for initialization
	void Start () {
        mWWW = new WWW("http://localhost:49787/DaldaTec/DataRequest.aspx?act=GetXML&numRows=5");
	}
	
	// Update is called once per frame
	void Update () {
        // Progress reaches 1 when the request finishes. The component then disables itself, so the
        // text is logged once.
        if(mWWW.progress == 1)
        {
            Debug.Log(mWWW.text);
            mWWW.Dispose();
            enabled = false;
        }
	}
}
