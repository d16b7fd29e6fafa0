/*
 * While the left mouse button is held, this object follows the cursor in world space at a fixed
 * depth.
 */
using UnityEngine;

public class LightMove : MonoBehaviour {

    private bool isMousePressed;

    // Use this for initialization
    void Start () {
       isMousePressed = false;
    }
	
	// Update is called once per frame
	void Update () {
        if (Input.GetMouseButtonDown(0))
        {
            isMousePressed = true;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            isMousePressed = false;
        }
        if (isMousePressed)
        {
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // The z from ScreenToWorldPoint would be the camera's own z, because mousePosition has
            // zero depth, so it is replaced here.
            pos.z = -1;
            transform.position = pos;
        }
	}
}
