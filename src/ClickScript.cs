/*
 * On each left mouse press, gathers the game objects of every 2D collider under the pointer and
 * passes them, with the screen position, to the level manager.
 */
using UnityEngine;
using System.Linq;

public class ClickScript : MonoBehaviour
{
    public LevelManager levelManager;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            GameObject[] hits = Physics2D.OverlapPointAll(point).Select(c => c.gameObject).ToArray();
            levelManager.itemHitByUser(hits, Input.mousePosition);
        }
    }
}
