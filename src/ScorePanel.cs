/*
 * Holds the title, star images and description text of a score panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScorePanel : MonoBehaviour {

    public Text titleText;
    public Image oneStar;
    public Image twoStar;
    public Image threeStar;
    public Text description;
}
