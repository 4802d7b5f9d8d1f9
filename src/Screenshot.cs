using UnityEngine;

public class Screenshot : MonoBehaviour {

public string name = "screenshot";

// Update is called once per frame
void Update ()
{
// Fires once per press of S, not while the key is held.
if (Input.GetKeyDown("s"))
{
Debug.Log("Screenshot");
// The file name is the same every time, so each capture overwrites the previous one.
Application.CaptureScreenshot(name +".png");
}
}
}
