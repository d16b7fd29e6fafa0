/*
 * Clickable picture item. Once found, it glides toward a given position at up to speed units per
 * second each frame, then reports its name to the LevelManager and hides itself.
 */
using UnityEngine;
using System.Collections;

public class SceneItem : MonoBehaviour
{
    public Sprite image;
    public bool isBackground;
    public bool isFindable;
    public float speed = 1000f;

    void finded(Vector3 pos)
    {
        StartCoroutine(moveTo(pos));
    }

    IEnumerator moveTo(Vector3 pos)
    {
        while (transform.position != pos)
        {
            transform.position = Vector3.MoveTowards(transform.position, pos, Time.deltaTime * speed);
            yield return null;
        }
        FindObjectOfType<LevelManager>().itemChange(name);
        gameObject.SetActive(false);
    }
}
