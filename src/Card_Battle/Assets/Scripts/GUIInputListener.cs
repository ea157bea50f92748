/*
 * Forwards left-button press and release to the legacy GUIElement under the pointer on
 * Camera.allCameras[0], sending OnMouseDown or OnMouseUp without requiring a receiver.
 */
using UnityEngine;

public class GUIInputListener : MonoBehaviour
{
	void Start()
	{
	}
	
	void Update () 
	{
		if (Input.GetMouseButtonDown(0))
		{
			GUIElement element = FindGUIElement(Camera.allCameras[0], Input.mousePosition);
			if (element)
				element.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
		}
		else if (Input.GetMouseButtonUp(0))
		{
			GUIElement element = FindGUIElement(Camera.allCameras[0], Input.mousePosition);
			if (element)
				element.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	GUIElement FindGUIElement(Camera camera, Vector3 mousePosition)
	{
		// Returns null when the pointer is outside the camera's pixel rect or the camera has no
		// GUILayer. Otherwise it returns the layer's hit-test result, which may also be null.
		Rect r = camera.pixelRect;
		if (!r.Contains(mousePosition))
			return null;
			
		GUILayer layer = (GUILayer)camera.GetComponent(typeof(GUILayer));
		if (!layer)
			return null;
		return layer.HitTest(mousePosition);
	}
}
