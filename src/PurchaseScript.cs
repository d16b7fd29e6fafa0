/*
 * Buys a product through Store.Buy. When paid, it records the product id as 1 in PlayerPrefs and
 * refreshes the level list; otherwise it only logs. Awake publishes the instance.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaseScript : MonoBehaviour
{
    public static PurchaseScript instance;

    void Awake()
    {
        instance = this;
    }

    public void BuyScene(string productId)
    {
        Store.Buy(productId, paid =>
        {
            if (paid)
            {
                PlayerPrefs.SetInt(productId, 1);
                CanvasLevelManager.instance.refreshList();
            }
            else
            {
                Debug.Log("Purchase of " + productId + " was not paid.");
            }
        });
    }
}
