/*
 * Shows a yes/no question panel through a shared instance; each Choice call replaces the button
 * handlers, so each button runs the caller's action and then hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ModalPanel : MonoBehaviour
{
    public GameObject panel;
    public Text question;
    public Button yesButton;
    public Button noButton;

    private static ModalPanel instance = null;

    public static ModalPanel Instance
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

    public void Choice(string text, UnityAction yesEvent, UnityAction noEvent)
    {
        question.text = text;
        panel.SetActive(true);
        // Clearing first stops handlers from earlier questions from firing as well.
        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(yesEvent);
        yesButton.onClick.AddListener(Close);
        noButton.onClick.RemoveAllListeners();
        noButton.onClick.AddListener(noEvent);
        noButton.onClick.AddListener(Close);
    }

    void Close()
    {
        panel.SetActive(false);
    }
}
