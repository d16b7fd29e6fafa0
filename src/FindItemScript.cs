/*
 * Holds an item's name and icon, and switches rotation by setting the animator's Rotate90 flag on
 * or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class FindItemScript : MonoBehaviour {
    public string itemName;
    public Image icon;
    public Animator anim;

    public void Rotate90()
    {
        anim.SetBool("Rotate90", true);
    }

    public void Rotate0()
    {
        anim.SetBool("Rotate90", false);
    }
}
