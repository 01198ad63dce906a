using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through Unity IAP: the hat packs (consumable) and remove ads
/// (non-consumable), with the ids of VersionConfig. A product is granted only from the store's
/// ProcessPurchase, i.e. after a successful payment or when the store restores a product it
/// already sold. Every purchase or restore the player starts ends by removing the loading overlay.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Set once the store has granted remove ads in this run; a cloud load then keeps the local
	/// ad flag (GameData.UpdateGameData).
	/// </summary>
	public static bool didRestore;
	/// <summary>
	/// Set by the buttons that start a purchase or restore, so the result is shown to the player;
	/// products the store hands over on its own are granted silently.
	/// </summary>
	public static bool isHumanClickedButton;

	private IStoreController storeController;
	private IExtensionProvider storeExtensionProvider;

	void Start()
	{
		InitializePurchasing();
	}

	void InitializePurchasing()
	{
		if (IsInitialized())
		{
			return;
		}

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct(VersionConfig.KEY_IP_3_MAGIC_HATS, ProductType.Consumable);
		builder.AddProduct(VersionConfig.KEY_IP_15_MAGIC_HATS, ProductType.Consumable);
		builder.AddProduct(VersionConfig.KEY_IP_30_MAGIC_HATS, ProductType.Consumable);
		builder.AddProduct(VersionConfig.KEY_IP_50_MAGIC_HATS, ProductType.Consumable);
		builder.AddProduct(VersionConfig.KEY_IP_REMOVE_ADS, ProductType.NonConsumable);
		UnityPurchasing.Initialize(this, builder);
	}

	bool IsInitialized()
	{
		return storeController != null && storeExtensionProvider != null;
	}

	public void Buy3MagicHats()
	{
		isHumanClickedButton = true;
		BuyProductID(VersionConfig.KEY_IP_3_MAGIC_HATS);
	}

	public void BuyRemoveAds()
	{
		isHumanClickedButton = true;
		BuyProductID(VersionConfig.KEY_IP_REMOVE_ADS);
	}

	/// <summary>
	/// Null until the store has initialized, when it does not sell that id, or when it gives no
	/// price for it (the shop then keeps the game's configured price).
	/// </summary>
	public Product GetProduct(string productId)
	{
		if (!IsInitialized())
		{
			return null;
		}
		Product product = storeController.products.WithID(productId);
		return product != null && !string.IsNullOrEmpty(product.metadata.localizedPriceString) ? product : null;
	}

	public void BuyProductID(string productId)
	{
		Product product = IsInitialized() ? storeController.products.WithID(productId) : null;
		if (product != null && product.availableToPurchase)
		{
			Utilities.Log("Purchasing product: " + productId);
			storeController.InitiatePurchase(product);
		}
		else
		{
			Utilities.Log("BuyProductID: " + productId + " is not available");
			EndPurchase();
		}
	}

	/// <summary>
	/// Apple stores restore on request; Google Play restores owned products by itself when the
	/// store initializes, so there it only ends the flow.
	/// </summary>
	public void RestorePurchases()
	{
		if (IsInitialized() && (Application.platform == RuntimePlatform.IPhonePlayer
		                        || Application.platform == RuntimePlatform.OSXPlayer))
		{
			var apple = storeExtensionProvider.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions(result =>
			{
				Utilities.Log("RestorePurchases: " + result);
				EndPurchase();
			});
		}
		else
		{
			EndPurchase();
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Utilities.Log("Purchaser initialized");
		storeController = controller;
		storeExtensionProvider = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Utilities.Log("Purchaser initialize failed: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		string productId = args.purchasedProduct.definition.id;
		Utilities.Log("ProcessPurchase: " + productId);

		if (string.Equals(productId, VersionConfig.KEY_IP_REMOVE_ADS, StringComparison.Ordinal))
		{
			GrantRemoveAds();
		}
		else
		{
			int packIdx = Array.IndexOf(HatPackIds, productId);
			if (packIdx >= 0)
			{
				GrantMagicHats(HatPackSizes[packIdx], packIdx);
			}
		}

		EndPurchase();
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Utilities.Log("OnPurchaseFailed: " + (product != null ? product.definition.id : "") + ", " + failureReason);
		EndPurchase();
	}

	// The hat packs in the order of the shop's buttons (CanvasShop.buyHatButtons) and their hats.
	static readonly string[] HatPackIds =
	{
		VersionConfig.KEY_IP_3_MAGIC_HATS, VersionConfig.KEY_IP_15_MAGIC_HATS,
		VersionConfig.KEY_IP_30_MAGIC_HATS, VersionConfig.KEY_IP_50_MAGIC_HATS
	};
	static readonly int[] HatPackSizes = { 3, 15, 30, 50 };

	void GrantMagicHats(int numHat, int packIdx)
	{
		GameData.GetSharedGamedata().numMagicHat += numHat;
		SaveLoad.SaveGame();
		GPG_CloudSaveSystem.Instance.SaveToCloud();

		if (CanvasShop.instance && isHumanClickedButton)
		{
			CanvasShop.instance.ShowPanelReward(numHat, packIdx);
		}
		else if (GameController.instance)
		{
			GameController.instance.UpdateNumMagicHatText();
		}
		else if (GameControllerHex.instance)
		{
			GameControllerHex.instance.UpdateNumMagicHatText();
		}
		else if (TextMagicHat.instance)
		{
			TextMagicHat.instance.UpdateText();
		}
	}

	void GrantRemoveAds()
	{
		didRestore = true;
		if (GoogleMobileAdsDemoScript.instance)
		{
			GoogleMobileAdsDemoScript.instance.RemoveAd(true);
		}
		else
		{
			GameData gameData = GameData.GetSharedGamedata();
			gameData.isAdmobEnable = false;
			gameData.isAdmobEnableTemp = false;
			GPG_CloudSaveSystem.Instance.SaveToCloud();
		}
		SaveLoad.SaveGame();

		if (CanvasShop.instance)
		{
			CanvasShop.instance.UpdateAdsRemoved();
		}
	}

	/// <summary>
	/// The loading overlay belongs to a flow the player started; products the store hands over on
	/// its own leave any overlay to its flow.
	/// </summary>
	void EndPurchase()
	{
		if (isHumanClickedButton)
		{
			CanvasLoading.SelfDestroy();
		}
		isHumanClickedButton = false;
	}
}
