/*
 * Shows a message panel through a shared instance and hides it after two seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class Toast : MonoBehaviour
{
    public GameObject panel;
    public Text text;

    private static Toast instance = null;

    public static Toast Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void Show(string message)
    {
        text.text = message;
        panel.SetActive(true);
        // Hide is looked up by name, so renaming it breaks the delayed close.
        Invoke("Hide", 2f);
    }

    void Hide()
    {
        panel.SetActive(false);
    }
}
