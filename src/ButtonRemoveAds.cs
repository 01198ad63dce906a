/*
 * Logs the click first. While the shared game data still has ads enabled, it starts the remove-ads
 * purchase through the global purchaser; otherwise it shows a native alert saying ads are already
 * removed.
 */
using UnityEngine;
using TheNextFlow.UnityPlugins;
using Stores;

public class ButtonRemoveAds : ButtonFunction {

    public override void OnClick()
    {
        base.OnClick();
        GameData gameData = GameData.GetSharedGamedata();
        if (gameData.isAdmobEnable)
        {
            Purchaser inAppPurchaser = GlobalServices.shareInstance.inAppPurchaser;
            inAppPurchaser.BuyRemoveAds();
        }
        else
        {
            MobileNativePopups.OpenAlertDialog(Application.productName, "All ads removed!", "OK", () => { });
        }
        
    }
}
