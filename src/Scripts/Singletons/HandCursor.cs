/*
 * Only in the editor, while the left mouse button is held, draws a 32x32 cursor with its top-left
 * corner at the pointer, flipping y because mouse input counts from the bottom of the screen while
 * GUI counts from the top.
 */
using UnityEngine;

public class HandCursor : MonoBehaviour
{
    public Texture cursorImage;

    void OnGUI()
    {
        if (Application.isEditor)
        {
            if(Input.GetMouseButton(0))
                GUI.DrawTexture(new Rect(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 32, 32), cursorImage);
        }
    }
}
