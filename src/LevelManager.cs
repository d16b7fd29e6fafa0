/*
 * Runs one hidden-object round. It loads the level prefab chosen by CURRENT_LEVEL, keeps the
 * findable non-background items, and fills five slots with random targets, refilling a slot each
 * time one is found until itemSize items have been shown. Update counts the timer up toward
 * timeLimit, shows the remaining time, eases the hint ring and pans scrollRect toward a hinted
 * item. Taps come in through itemHitByUser: a match plays the item's animation and, after one
 * second, sends it "finded", while a miss costs five seconds. The round ends when time runs out or
 * itemFound reaches itemSize, and levelOver then saves the results and returns to the main screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class LevelManager : MonoBehaviour
{
    public LevelsList levelList;

    public Transform sceneContainer;
    private string currentSceneName;
    private GameObject currentScene;
    /// <summary>
    /// After Start this becomes the pool of findable items not yet shown; each item displayed is
    /// removed from it, so no item appears twice.
    /// </summary>
    private List<SceneItem> sceneItemList;              //Scene items list at current level

    public Transform findItemContainer;
    public GameObject findItem;
    public Transform moveObject;
    private int currentLevel;

    public float timeLimit = 180f;                                //time limite to find the items
    public int itemSize;

    public Text itemCountText;                                    //Text of ItemFound/totalItem
    /// <summary>
    /// Incremented once for each slot matched in itemChange; finding itemSize items ends the round.
    /// </summary>
    private int itemFound;                                        //no. of items found in first view 
    /// <summary>
    /// Incremented in replaceImage; once it reaches itemSize, found slots are blanked instead of
    /// refilled.
    /// </summary>
    private int displayItemCount;                                 //no. of items displayed. Initial it is 5 later is increase until it reaches the level item count

    public Text displayTimeText;
    private float timer;                                          //consumed time
    /// <summary>
    /// Target for the hint ring: 1 means a hint can be used now, 0 means it is spent.
    /// </summary>
    private float fillAmount = 1;                                 //hint progress fillamount

    public Image hintProgress;                                    //radial progress for hint 
    public float fillSmoothness = 1f;                             //smoothness for progress 
    public float nextHintTime;                                    //time to unlock hint if you don't purchase it

    public Transform scrollRect;
    private Vector3 newPosition;                                  //zoom in portion for hints
    private bool change;                                          //initial false for not change 
    private float scrollRectScale;

    public GameObject soundOn;
    public GameObject soundOff;
    public AudioClip clipFind;
    public AudioClip clipWrong;
    public AudioClip clipButton;
    private AudioSource audioSource;

    public Material grayScale;
    public Material spriteDefuse;
    private bool isFinish;
    private int levelType;

    public GameObject PenaltyTextPrefab;
    public Transform UiCanvase;
    private List<SceneItem> finalItems = new List<SceneItem>();
    /// <summary>
    /// Name of the last item hit correctly; tapping that item again does not match and takes the
    /// miss path with its penalty.
    /// </summary>
    private string previousItem = string.Empty;

    void Start()
    {
        levelType = PlayerPrefs.GetInt(Globle.LEVEL_TYPE, Globle.LEVEL_TYPE_NORMAL);
        newPosition = Vector3.zero;

        audioSource = gameObject.GetComponent<AudioSource>();
        timer = 0f;
        currentLevel = PlayerPrefs.GetInt(Globle.CURRENT_LEVEL, 0);
        itemCountText.text = itemFound + "/" + itemSize + "\n" + "Item";

        levelList = LevelsList.Instance;

        // Loads the prefab at ScensPrefabs/<levelName>/bg for the level index saved on the
        // selection screen.
        currentScene = Instantiate(Resources.Load("ScensPrefabs/" + levelList.levelList[currentLevel].levelName + "/bg")) as GameObject;
        currentScene.transform.SetParent(sceneContainer);

        if (levelType == Globle.LEVEL_TYPE_SPOTLIGHT)
        {
            // Spotlight mode swaps every renderer in the scene over to the spriteDefuse material.
            foreach (Renderer r in currentScene.GetComponentsInChildren<Renderer>())
            {
                r.material = spriteDefuse;
            }
        }

        SceneScript scene = currentScene.GetComponent<SceneScript>();
        sceneItemList = scene.sceneItemList;

        setItems();
        for (int i = 0; i < sceneItemList.Count; i++)
        {
            if (!sceneItemList[i].isBackground && sceneItemList[i].isFindable)
            {
                finalItems.Add(sceneItemList[i]);
            }
        }
        // The pool now refers to finalItems, so the removals below shrink finalItems itself.
        sceneItemList = finalItems;
        // Needs at least five findable items; the int Range excludes its upper bound, so each
        // index is valid, and removing the pick prevents repeats.
        for (int i = 0; i < 5; i++)
        {
            int randomNumber = Random.Range(0, sceneItemList.Count);
            // Child i is one of the five slots setItems has just created, which assumes the
            // container started empty.
            FindItemScript script = findItemContainer.GetChild(i).gameObject.GetComponent<FindItemScript>();
            SceneItem item = sceneItemList[randomNumber];

            replaceImage(script, item);

            sceneItemList.RemoveAt(randomNumber);
        }
        if (AudioListener.pause)
        {
            soundOff.SetActive(true);
            soundOn.SetActive(false);
        }
        else
        {
            soundOff.SetActive(false);
            soundOn.SetActive(true);
        }
    }

    void Update()
    {
        if (isFinish)
            return;

        // Clamping to exactly timeLimit makes the clock read 00:00, and isFinish stops later
        // frames from calling levelOver again.
        if (timer >= timeLimit)
        {
            timer = timeLimit;
            levelOver();
            isFinish = true;
        }
        else
        {
            timer += Time.deltaTime;
        }
        // For example, timer 95.3 with limit 180 leaves 84.7 s, shown as 01:24.
        string minutes = Mathf.Floor((timeLimit - timer) / 60).ToString("00");
        string seconds = Mathf.Floor((timeLimit - timer) % 60).ToString("00");
        displayTimeText.text = minutes + ":" + seconds;

        // Eases the ring toward 0 or 1 rather than jumping.
        hintProgress.fillAmount = Mathf.Lerp(hintProgress.fillAmount, fillAmount, Time.deltaTime * fillSmoothness);

        if (change)
        {
            // Pans at 20 units per second; MoveTowards lands exactly on the target, so the
            // equality check below does end the pan.
            scrollRect.position = Vector3.MoveTowards(scrollRect.position, newPosition, Time.deltaTime * 20);
        }
        if (scrollRect.position == newPosition)
        {
            change = false;
        }
    }

    void levelOver()
    {
        PlayerPrefs.SetString(Globle.DISPLAY_SCREEN, "Score");
        PlayerPrefs.SetInt(Globle.ITEM_FOUND, itemFound);
        PlayerPrefs.SetFloat(Globle.TIMER, timer);
        PlayerPrefs.SetInt(Globle.ITEM_SIZE, itemSize);
        PlayerPrefs.SetFloat(Globle.TIME_LIMIT, timeLimit);

        Resources.UnloadUnusedAssets();

        // Whether time ran out or all items were found is told apart only by the timer reaching
        // the limit.
        if (timer >= timeLimit)
        {
            Toast.Instance.Show("Time Over..!");
        }
        else
        {
            Toast.Instance.Show("Finish..!");
        }

        // The 1.5 s delay leaves the toast visible before the main screen loads.
        Invoke("LoadLevel", 1.5f);
    }

    void LoadLevel()
    {
        SceneManager.LoadScene(Globle.SCENE_MAIN_SCREEN);
    }

    /// <summary>
    /// Creates the five target slots that Start fills.
    /// </summary>
    void setItems()
    {
        for (int i = 0; i < 5; i++)
        {
            GameObject GO = Instantiate(findItem);
            GO.transform.SetParent(findItemContainer);
            GO.transform.localScale = Vector3.one;
        }
    }

    public void wrongHit(Vector3 mousePosition)
    {
        if (timer >= timeLimit)
            return;
        // Each miss moves the clock five seconds closer to the limit; an overshoot is clamped by
        // Update on the next frame.
        timer += 5f;
        GameObject GO = Instantiate(PenaltyTextPrefab, Camera.main.ScreenToWorldPoint(mousePosition), Quaternion.identity);
        GO.transform.SetParent(UiCanvase);
        Vector3 position = GO.transform.position;
        // Sets z to 0 so the penalty text sits on the canvas plane rather than at the camera's
        // depth.
        position.z = 0.0f;
        GO.transform.position = position;
    }

    public void itemHitByUser(GameObject[] hits, Vector3 mousePosition)
    {
        FindItemScript[] itemScriptArray = findItemContainer.GetComponentsInChildren<FindItemScript>();

        GameObject itemNameObj = null;
        FindItemScript findItemScript = null;
        bool isCorrectHit = false;

        // When several slot and hit pairs match, the last pair checked is the one used.
        foreach (FindItemScript fScript in itemScriptArray)
        {
            foreach (GameObject hit in hits)
            {
                if (fScript.itemName == hit.name && hit.name != previousItem)
                {
                    itemNameObj = hit;
                    findItemScript = fScript;
                    isCorrectHit = true;
                }
            }
        }

        if (isCorrectHit)
        {
            previousItem = itemNameObj.name;
            Animator anim = itemNameObj.GetComponent<Animator>();
            anim.SetTrigger("Click");
            // The slot's position is passed to the item when the coroutine sends it "finded".
            StartCoroutine(finded(itemNameObj, findItemScript.transform.position));
        }
        else
        {
            wrongHit(mousePosition);
            audioSource.clip = clipWrong;
            audioSource.Play();
        }
    }

    IEnumerator finded(GameObject itemObject, Vector3 pos)
    {
        audioSource.clip = clipFind;
        audioSource.Play();
        yield return new WaitForSeconds(1f);
        itemObject.SendMessage("finded", pos);
    }
    /// <summary>
    /// Turns the slot away, then after 0.5 s either shows a new random item or blanks it, turns it
    /// back, and after another 0.5 s ends the round once every item is found.
    /// </summary>
    IEnumerator displayNextItem(FindItemScript script, bool isEmpty)
    {
        script.Rotate90();

        yield return new WaitForSeconds(0.5f);

        if (!isEmpty)
        {
            int randomNumber = Random.Range(0, sceneItemList.Count);
            SceneItem item = sceneItemList[randomNumber];

            replaceImage(script, item);

            sceneItemList.RemoveAt(randomNumber);
        }
        else
        {
            // A transparent icon and the name "null" mark an empty slot; Hint skips slots with
            // this name.
            script.icon.color = new Color(0, 0, 0, 0);
            script.itemName = "null";
        }

        script.Rotate0();
        yield return new WaitForSeconds(0.5f);
        if (itemFound == itemSize)
        {
            levelOver();
        }
    }

    private void replaceImage(FindItemScript script, SceneItem item)
    {
        // A negative padding makes Width - padding 40 larger, so images may overflow the slot by
        // 40 before they are shrunk.
        float padding = -40;
        displayItemCount++;
        script.icon.sprite = item.image;
        script.icon.SetNativeSize();
        script.icon.material = grayScale;

        if (levelType == Globle.LEVEL_TYPE_OUTLINE)
        {
            script.icon.color = Color.black;
        }
        // Limits come from the slot prefab's rect, not from this slot's own rect.
        float Height = findItem.GetComponent<RectTransform>().rect.height;
        float Width = findItem.GetComponent<RectTransform>().rect.width;

        float imgHeight = script.icon.GetComponent<RectTransform>().rect.height;
        float imgWidth = script.icon.GetComponent<RectTransform>().rect.width;

        // Images smaller than the slot in both directions keep this scale of 1.
        script.icon.GetComponent<RectTransform>().localScale = Vector3.one;

        if (imgWidth >= Width && imgHeight >= Height)
        {
            Width = Width - padding;
            Height = Height - padding;
            float hR = Height / imgHeight;
            float wR = Width / imgWidth;
            // This always equals hR, so when both sides are too large the height decides; for a
            // 100x100 slot and a 200x300 image, bounds are 140, hR is about 0.467 and wR is 0.7,
            // giving 0.467.
            float ratio = wR - (wR - hR);
            script.icon.GetComponent<RectTransform>().localScale = new Vector3(ratio, ratio);
        }
        else if (imgWidth >= Width)
        {
            Width = Width - padding;
            float wR = Width / imgWidth;
            script.icon.GetComponent<RectTransform>().localScale = new Vector3(wR, wR);
        }
        else if (imgHeight >= Height)
        {
            Height = Height - padding;
            float hR = Height / imgHeight;
            script.icon.GetComponent<RectTransform>().localScale = new Vector3(hR, hR);
        }
        script.itemName = item.name;
    }

    public void itemChange(string itemname)
    {
        FindItemScript[] itemScriptArray = findItemContainer.GetComponentsInChildren<FindItemScript>();

        foreach (FindItemScript fScript in itemScriptArray)
        {
            if (fScript.itemName == itemname)
            {
                // With itemSize 10, Start shows five (count 5) and each of the next five finds
                // shows another; after that, finds blank their slots.
                if (displayItemCount == itemSize)
                {
                    StartCoroutine(displayNextItem(fScript, true));
                }
                else
                {
                    StartCoroutine(displayNextItem(fScript, false));
                }

                itemFound++;
                itemCountText.text = itemFound + "/" + itemSize + "\n" + "Item";
            }
        }
    }

    public void Hint()
    {
        audioSource.clip = clipButton;
        audioSource.Play();
        // A hint is free only when the ring target is exactly 1; otherwise the player is offered a
        // rewarded video.
        if (fillAmount == 1f)
        {
            FindItemScript[] itemScriptArray = findItemContainer.GetComponentsInChildren<FindItemScript>();

            foreach (FindItemScript fScript in itemScriptArray)
            {
                if (fScript.itemName != "null")
                {
                    // Uses the first slot that is not empty and looks its item up in the scene by
                    // name; break limits this to one hint.
                    GameObject itemObject = GameObject.Find(fScript.itemName);
                    Animator anim = itemObject.GetComponent<Animator>();
                    anim.SetTrigger("Hint");
                    newPosition = Vector3.zero;
                    // Negating the item's scaled local position moves the view so that the item
                    // comes to the center.
                    newPosition -= itemObject.transform.localPosition * scrollRect.transform.localScale.x;

                    Vector3 halfPanelsize = (Vector3)scrollRect.GetComponent<RectTransform>().sizeDelta / 2f;

                    // For example, 1080/1920 = 0.5625 gives a scale of 1.25, and 768/1024 = 0.75
                    // gives 1.
                    float ratio = (float)Screen.height / Screen.width;

                    //4:3 or 16:9
                    if (ratio > 0.65)
                    {
                        scrollRectScale = 1f;
                    }
                    else
                    {
                        scrollRectScale = 1.25f;
                    }
                    // Pan bounds are half the panel size times the zoom beyond scrollRectScale; a
                    // half-width of 500 at scale 2 against 1 allows ±500.
                    float xPanel = halfPanelsize.x * (scrollRect.localScale.x - scrollRectScale);
                    float yPanel = halfPanelsize.y * (scrollRect.localScale.y - scrollRectScale);
                    newPosition = new Vector3
                        (Mathf.Clamp(newPosition.x, -xPanel, xPanel),
                         Mathf.Clamp(newPosition.y, -yPanel, yPanel),
                         0f);
                    change = true;

                    // The hint key uses the level number plus one; a level hint purchase or the
                    // full hint pack keeps the ring full, so hints stay free.
                    if (PlayerPrefs.GetInt(Globle.HINT + (currentLevel + 1), 0) == 1 || 
                        PlayerPrefs.GetInt(Globle.FULL_HINT_PACK, 0) == 1)
                    {
                        fillAmount = 1;
                    }
                    else
                    {
                        fillAmount = 0;
                    }
                    break;
                }
            }
        }
        else
        {
            ModalPanel.Instance.Choice(Globle.PROMPT_WATCH_VIDEO_FOR_HINT, hintYes, hintNo);
        }
    }

    void hintYes()
    {
        ShowRewardedAd();
    }


    void hintNo()
    {
    }

    void ShowRewardedAd()
    {
        // Uses the Unity Ads "rewardedVideo" placement; if it is not ready, the request is only
        // logged and the ring stays empty.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else {
            Debug.Log("The ad not ready yet");
        }
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            // Only a fully watched ad refills the hint; skipped or failed ads change nothing.
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                Toast.Instance.Show("Now you can use hint..!");
                fillAmount = 1;
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    public void hintPurchased()
    {
        fillAmount = 1;
    }

    public void AudioPause()
    {
        audioSource.clip = clipButton;
        audioSource.Play();
        
        // Stored 1 (the default) means sound on and 0 means paused; each call flips it and saves
        // it.
        int pause = PlayerPrefs.GetInt(Globle.AUDIO_PAUSE, 1);

        //toggle pause indicator
        if (pause == 0)
        {
            pause = 1;             //audio will be resumed
        }
        else
        {
            pause = 0;             //audio will be paused
        }

        PlayerPrefs.SetInt(Globle.AUDIO_PAUSE, pause);

        //pause or resume accordingly
        if (pause == 0)
        {
            AudioListener.pause = true;
        }
        else
        {
            AudioListener.pause = false;
            // Resuming the listener also restarts playback through Audio.Instance.
            Audio.Instance.Play();
        }

        if (AudioListener.pause)
        {
            soundOff.SetActive(true);
            soundOn.SetActive(false);
        }
        else
        {
            soundOff.SetActive(false);
            soundOn.SetActive(true);
        }
    }

    public void Home()
    {
        // Resets timeScale to 1 so the next scene does not inherit a changed time scale.
        Time.timeScale = 1;
        Resources.UnloadUnusedAssets();

        // Clears the screen marker that levelOver sets to "Score", so a round left this way does
        // not lead to the score view.
        PlayerPrefs.SetString(Globle.DISPLAY_SCREEN, string.Empty);

        Invoke("LoadLevel", 0f);
    }
}
