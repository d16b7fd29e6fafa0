/*
 * Holds the UI references for one scene entry: its name, icon, star images, lock overlay and
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

public class Scene : MonoBehaviour {

    public string SceneName;
    public Image icon;
    public GameObject star;
    public Image oneStar;
    public Image twoStar;
    public Image threeStar;
    public GameObject lockScreen;
    public Button button;
}
