/*
 * Shop button whose label is its first child's Text. LoadData sets the product and its price
 * label. On click, the connection is checked, a loading canvas is shown, and the purchase starts
 * shortly after.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Firebase.Analytics;

[RequireComponent(typeof(Button))]
public class ButtonShop : MonoBehaviour
{
    string productID;
    Text text;
    Button button;

    void Awake()
    {
        text = transform.GetChild(0).GetComponent<Text>();
        button = GetComponent<Button>();
        if (button)
        {
            button.onClick.AddListener(() =>
            {
                // Check connect Internet before Purchase
                bool isConnected = Utilities.IsConnected();
                if (!isConnected)
                {
                    Utilities.ShowAlertNoInternetConnection();
                    return;
                }

                Purchaser.isHumanClickedButton = true;

                var loadingPrefab = Utilities.LoadPrefab("Prefab/CanvasLoading");
                Instantiate(loadingPrefab);

                // Buys after a 0.15 s delay, using the productID set by LoadData; the analytics
                // event below is logged at once, before the purchase runs.
                StartCoroutine(Utilities.CallBlockCodeAfterWaitForSeconds(0.15f, () => {
                    var purchase = GlobalServices.shareInstance.inAppPurchaser;
                    purchase.BuyProductID(productID);
                }));

                FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "button_shop_click");
            });
        }
    }

    public void LoadData(string productIDVal, int idx)
    {
        productID = productIDVal;
        if (Utilities.IsConnected())
        {
            Purchaser purchase = GlobalServices.shareInstance.inAppPurchaser;
            Product product = purchase.GetProduct(productID);
            // If the store has no product with this ID, the label keeps its previous text.
            if (product != null)
            {
                text.text = product.metadata.localizedPriceString;
            }
        }
        else
        {
            // Offline, index 4 uses the remove-ads price and any other index reads listPrices; for
            // example, idx 2 shows "$" followed by listPrices[2].
            if (idx == 4)
            {
                text.text = "$" + VersionConfig.removeAdsPrice.ToString();
            }
            else
            {
                text.text = "$" + VersionConfig.listPrices[idx].ToString();
            }
        }
    }
}
