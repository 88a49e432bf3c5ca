/*
 * Blocks DrawLine2D drawing while the pointer is over this object's collider.
 */
using UnityEngine;

public class OnMouseOverExample : MonoBehaviour {

    void OnMouseOver()
    {
        DrawLine2D.CanDraw = false; 
    }
    private void OnMouseExit()
    {
        DrawLine2D.CanDraw = true; 

    }

}
