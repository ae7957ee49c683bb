/*
 * Wraps Unity IAP for one non-consumable remove-ads product. Start triggers initialization once,
 * and the store controller and extension provider are static, so later instances reuse them.
 * BuyProduct stores the caller's callback in a static field and starts a purchase. The store
 * answers later through ProcessPurchase, which passes true, or OnPurchaseFailed, which passes
 * false.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using System;


public class IAPManager : MonoBehaviour, IStoreListener
{

    public static IAPManager instance;
    /// <summary>
    /// Set only by OnInitialized; IsInitialized requires both this and the extension provider to be
    /// non-null.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;
    public static string[] products = {
        "donttrap_removeads"
        };
    /// <summary>
    /// Holds only the most recent buyer's callback, since each BuyProduct call replaces it.
    /// </summary>
    private static Action<bool> OnPurchase = null;
    
	private void Start ()
	{
        instance = this;
		if(m_StoreController == null)
		{
			InitializePurchasing();
		}	
	}

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        // Every ID in products is registered as non-consumable before initialization starts. The
        // result arrives asynchronously in OnInitialized or OnInitializeFailed.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (var item in products)
        {
            builder.AddProduct(item, ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyProduct(int index, Action<bool> _OnPurchase)
    {
        OnPurchase = _OnPurchase;
        // index selects from products, so 0 is the remove-ads ID. The callback is stored before
        // the purchase starts so the store's response can reach it.
        BuyProductID(products[index]);
    }

    private void BuyProductID(string productId)
    {
        // On every failure path here the purchase is only logged, and OnPurchase is not called.
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        // Asks the Apple extension to restore earlier transactions right after initialization.
        var apple = extensions.GetExtension<IAppleExtensions>();
        apple.RestoreTransactions((result) =>
        {
            if(result)
            {
                
            }
        });
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Only products[0] triggers the success callback, but any product is still reported as
        // Complete.
        if( String.Equals(args.purchasedProduct.definition.id, products[0], StringComparison.Ordinal))
        {
            Debug.Log("Purchase Successfull 0");
            if(OnPurchase != null) OnPurchase(true);
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        
        if(OnPurchase != null) OnPurchase(false);
    }
}
