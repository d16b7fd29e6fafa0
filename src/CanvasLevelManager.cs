/*
 * Builds a horizontally scrolling level-selection strip from LevelsList, with one instantiated
 * button per level placed 550 units apart under the panel. Paid levels that are not bought are
 * shown as locked, and completed levels show stars, both read from PlayerPrefs. Each frame it
 * finds the button nearest the center transform and, unless startDrag/endDrag report a drag in
 * progress, eases the panel so that button snaps into place. Clicking an unlocked level stores its
 * index and opens the level-type panel, and picking a type stores it and loads the play scene;
 * locked buttons call PurchaseScript instead. refreshList re-applies lock and star state to the
 * buttons that already exist.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CanvasLevelManager : MonoBehaviour
{
    public RectTransform panel;
    public GameObject scene;
    public RectTransform center;
    public Image enabledStar;
    public Material grayScale;
    public GameObject levelTypeSelectionPanel;

    /// <summary>
    /// Buttons in level order, so index i here matches levelList[i] and distance[i].
    /// </summary>
    private List<GameObject> bttn = new List<GameObject>();
    private float[] distance;
    private bool dragging;

    private int bttnDistance;
    private int minBttnNum;

    public static CanvasLevelManager instance;
    private LevelsList levelsList;

    void Awake()
    {
        // Static handle used by other scripts; the most recent Awake overwrites it.
        instance = this;
        levelsList = LevelsList.Instance;
    }

    /// <summary>
    /// The argument is not used; the call only unloads assets nothing references any more.
    /// </summary>
    public void FreeMemory(string abc) {
        Resources.UnloadUnusedAssets();
    }

    void Start()
    {
        publishLevelList();
        // Sized only after publishLevelList has filled bttn, so the two arrays line up.
        distance = new float[bttn.Count];
        // Spacing comes from the first two buttons, so at least two levels are required; with the
        // 550 step used below this gives 550.
        bttnDistance = (int)Mathf.Abs(bttn[1].GetComponent<RectTransform>().anchoredPosition.x - bttn[0].GetComponent<RectTransform>().anchoredPosition.x);
    }

    void Update()
    {
        for (int i = 0; i < bttn.Count; i++)
        {
            distance[i] = Mathf.Abs(center.transform.position.x - bttn[i].transform.position.x);
        }

        // When two buttons are equally close, the loop below keeps the later index because it
        // overwrites minBttnNum.
        float minDistance = Mathf.Min(distance);

        for (int a = 0; a < bttn.Count; a++)
        {
            if (minDistance == distance[a])
            {
                minBttnNum = a;
            }
        }

        if (!dragging)
        {
            // Target x is minus index times spacing; for button 3 that is -1650, which moves the
            // button at local x 1650 to where button 0 started.
            LerpToBttn(minBttnNum * -bttnDistance);
        }
    }

    void LerpToBttn(int position)
    {
        // Moving a fraction of the remaining gap each frame (about 8% at 60 fps) gives an ease-out
        // that approaches the target but never lands on it exactly.
        float newX = Mathf.Lerp(panel.anchoredPosition.x, position, Time.deltaTime * 5f);
        panel.anchoredPosition = new Vector2(newX, panel.anchoredPosition.y);
    }

    void publishLevelList()
    {
        Vector3 position = Vector3.zero;

        for (int i = 0; i < levelsList.levelList.Count; i++)
        {
            Level levelItem = levelsList.levelList[i];

            GameObject GO = Instantiate(scene);
            Scene script = GO.GetComponent<Scene>();

            script.icon.sprite = Resources.Load<Sprite>("LevelImages/" + levelItem.ImageName);

            // Each closure needs its own copy; capturing the shared loop variable i would make
            // every button report the final value.
            int index = i;

            // With no saved data, the star value defaults to 3 and the level counts as not
            // completed.
            int star = PlayerPrefs.GetInt(Globle.LEVEL_STAR + i, 3);
            int completed = PlayerPrefs.GetInt(Globle.LEVEL_COMPLETED + i, 0);

            int itemPurchased = PlayerPrefs.GetInt(levelItem.purchaseId, 0);
            int fullPurchased = PlayerPrefs.GetInt(LevelsList.Instance.fullVersionPackId, 0);

            // A level is playable if it is free, bought on its own, or covered by the full-version
            // pack (stored value 1).
            if (!levelItem.isPaid || itemPurchased == 1 || fullPurchased == 1)
            {
                script.icon.material = null;
                script.button.onClick.AddListener(() => SceneClick(index));
            }
            else
            {
                script.lockScreen.SetActive(true);
                script.icon.material = grayScale;
                script.button.onClick.AddListener(() =>
                {
                    PurchaseScript.instance.BuyScene(levelItem.purchaseId);
                });
            }

            if (completed == 1)
            {
                script.star.SetActive(true);

                // Lower stored values light more stars: 1 lights all three, 2 lights two, 3 lights
                // one, and any other value lights none.
                if (star == 1 || star == 2 || star == 3)
                {
                    script.oneStar.sprite = enabledStar.sprite;
                    script.oneStar.SetNativeSize();
                }
                if (star == 1 || star == 2)
                {
                    script.twoStar.sprite = enabledStar.sprite;
                    script.twoStar.SetNativeSize();
                }
                if (star == 1)
                {
                    script.threeStar.sprite = enabledStar.sprite;
                    script.threeStar.SetNativeSize();
                }
            }

            bttn.Add(GO);
            GO.GetComponent<RectTransform>().SetParent(panel);
            GO.GetComponent<RectTransform>().localScale = Vector3.one;
            GO.GetComponent<RectTransform>().localPosition = position;
            // Next button goes 550 units to the right of this one.
            position.x += 550f;
        }
    }

    public void refreshList()
    {
        UImanagerMainScreen.instance.SetVisibleFullVersionButton();
        // Assumes panel child i is the button that publishLevelList built for level i.
        for (int i = 0; i < panel.transform.childCount; i++)
        {
            Level levelItem = levelsList.levelList[i];
            GameObject GO = panel.transform.GetChild(i).gameObject;
            Scene script = GO.GetComponent<Scene>();
            int index = i;

            int star = PlayerPrefs.GetInt(Globle.LEVEL_STAR + i, 3);
            int completed = PlayerPrefs.GetInt(Globle.LEVEL_COMPLETED + i, 0);

            int itemPurchased = PlayerPrefs.GetInt(levelItem.purchaseId, 0);
            int fullPurchased = PlayerPrefs.GetInt(LevelsList.Instance.fullVersionPackId, 0);

            if (!levelItem.isPaid || itemPurchased == 1 || fullPurchased == 1)
            {
                script.icon.material = null;
                // Clearing first keeps repeated refreshes from stacking handlers, so a click never
                // triggers both SceneClick and BuyScene.
                script.button.onClick.RemoveAllListeners();
                script.button.onClick.AddListener(() => SceneClick(index));
                // Hides the overlay so a level that was just bought no longer looks locked.
                script.lockScreen.SetActive(false);
            }
            else
            {
                script.lockScreen.SetActive(true);
                script.icon.material = grayScale;

                script.button.onClick.RemoveAllListeners();
                script.button.onClick.AddListener(() =>
                {
                    PurchaseScript.instance.BuyScene(levelItem.purchaseId);
                });
            }

            if (completed == 1)
            {
                script.star.SetActive(true);

                if (star == 1 || star == 2 || star == 3)
                {
                    script.oneStar.sprite = enabledStar.sprite;
                    script.oneStar.SetNativeSize();
                }
                if (star == 1 || star == 2)
                {
                    script.twoStar.sprite = enabledStar.sprite;
                    script.twoStar.SetNativeSize();
                }
                if (star == 1)
                {
                    script.threeStar.sprite = enabledStar.sprite;
                    script.threeStar.SetNativeSize();
                }
            }
        }
    }

    void okEvent()
    {
    }

    void SceneClick(int index)
    {
        // LevelManager.Start reads this key to choose which level prefab to load.
        PlayerPrefs.SetInt(Globle.CURRENT_LEVEL, index);
        UImanagerMainScreen.instance.isLevelSelectionDialog = true;
        levelTypeSelectionPanel.SetActive(true);
    }

    public void startDrag()
    {
        dragging = true;
    }

    public void endDrag()
    {
        dragging = false;
    }

    public void OnNormalClick()
    {
        OpenScene(Globle.LEVEL_TYPE_NORMAL);
    }
    public void OnOutlineClick()
    {
        OpenScene(Globle.LEVEL_TYPE_OUTLINE);
    }
    public void OnSpotlightClick()
    {
        OpenScene(Globle.LEVEL_TYPE_SPOTLIGHT);
    }

    void OpenScene(int levelType) {
        // LevelManager.Start reads this key to choose normal, outline or spotlight play.
        PlayerPrefs.SetInt(Globle.LEVEL_TYPE, levelType);
        Resources.UnloadUnusedAssets();
        SceneManager.LoadScene(Globle.SCENE_PLAY_SCREEN);
    }

    public void CloseClick()
    {
        UImanagerMainScreen.instance.isLevelSelectionDialog = false;
        levelTypeSelectionPanel.GetComponent<Animator>().SetTrigger("Close");
        // The 0.3 s delay lets the Close animation play before the panel is deactivated.
        Invoke("InActiveDialog", .3f);
    }

    void InActiveDialog()
    {
        levelTypeSelectionPanel.SetActive(false);
    }
}
