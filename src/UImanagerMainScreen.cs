/*
 * On Awake, publishes the instance and shows the full-version button only while that pack's flag
 * is 0. If the last screen asked for the score, it fills the score panel from saved results, then
 * clears the request so the score shows once.
 */
using UnityEngine;
using UnityEngine.UI;

public class UImanagerMainScreen : MonoBehaviour
{
    public static UImanagerMainScreen instance;
    public bool isLevelSelectionDialog;
    public GameObject fullVersionButton;
    public ScorePanel scorePanel;

    void Awake()
    {
        instance = this;
        SetVisibleFullVersionButton();
        if (PlayerPrefs.GetString(Globle.DISPLAY_SCREEN) == "Score")
        {
            ShowScore();
        }
        PlayerPrefs.SetString(Globle.DISPLAY_SCREEN, string.Empty);
    }

    public void SetVisibleFullVersionButton()
    {
        fullVersionButton.SetActive(PlayerPrefs.GetInt(LevelsList.Instance.fullVersionPackId, 0) == 0);
    }

    void ShowScore()
    {
        int level = PlayerPrefs.GetInt(Globle.CURRENT_LEVEL, 0);
        int itemFound = PlayerPrefs.GetInt(Globle.ITEM_FOUND);
        int itemSize = PlayerPrefs.GetInt(Globle.ITEM_SIZE);
        float timer = PlayerPrefs.GetFloat(Globle.TIMER);
        float timeLimit = PlayerPrefs.GetFloat(Globle.TIME_LIMIT);

        scorePanel.gameObject.SetActive(true);
        scorePanel.description.text = itemFound + "/" + itemSize + " items found";
        // With fewer items found than needed, only "Time Over" is shown and nothing is saved.
        if (itemFound < itemSize)
        {
            scorePanel.titleText.text = "Time Over";
            return;
        }

        // Example with timeLimit 180: timer 50 (≤ 60) gives star 1 and lights three images, timer
        // 100 (≤ 120) gives 2 and lights two, and timer 150 gives 3 and lights one.
        int star = 3;
        if (timer <= timeLimit / 3)
        {
            star = 1;
        }
        else if (timer <= timeLimit * 2 / 3)
        {
            star = 2;
        }
        PlayerPrefs.SetInt(Globle.LEVEL_COMPLETED + level, 1);
        PlayerPrefs.SetInt(Globle.LEVEL_STAR + level, star);

        scorePanel.titleText.text = "Level Complete";
        Image[] stars = { scorePanel.oneStar, scorePanel.twoStar, scorePanel.threeStar };
        for (int i = 0; i < 4 - star; i++)
        {
            stars[i].sprite = CanvasLevelManager.instance.enabledStar.sprite;
        }
    }
}
