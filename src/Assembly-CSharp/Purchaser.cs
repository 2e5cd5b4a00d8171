/*
 * Handles Unity IAP consumable purchases. Initialize registers each non-empty product ID and hands
 * this listener to UnityPurchasing, whose callback stores the controller. A purchase started by
 * BuyProductID arrives in ProcessPurchase, which leaves it pending and runs StoreItemLogAdd to
 * post it to storeitem/log/add. The store is told to confirm it only after the server accepts.
 * pendingProducts holds purchases waiting for that grant, and grantingProducts holds those whose
 * post is in flight, so neither entry point starts a second post for the same product. Failures
 * show up through the PurchaseManager flags, not through return values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// 課金 (Unity IAP) : ストアアイテム(storeitem/get)の消費型商品を初期化し、購入はサーバー(storeitem/log/add)で付与してから確定する
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    [Serializable]
    public class PurchaseProduct
    {
        public string UnityProductId;
        public string ItemId;
        public string ImageFile;
        public bool IsSale;
        public int purchaseLimit;
        public int order;
    }

    private static Purchaser mInstance = null;
    private IStoreController controller;
    private IExtensionProvider extensions;
    private bool isInitializing = false;

    public PurchaseProduct[] ConsumableProducts;

    // ProcessPurchase で Pending にしたもの(サーバー付与・確定待ち)と、付与を通信中のもの
    private List<Product> pendingProducts = new List<Product>();
    private List<Product> grantingProducts = new List<Product>();

    /// <summary>
    /// Creates a GameObject that persists across scene loads on first access, so the listener and
    /// its pending lists survive scene changes.
    /// </summary>
    public static Purchaser Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject go = new GameObject();
                go.name = "Purchaser";
                mInstance = go.AddComponent<Purchaser>();
                DontDestroyOnLoad(go);
            }

            Assert.NonNull(mInstance);
            return mInstance;
        }
    }

    /// <summary>
    /// 初期化 (ストアアイテム未取得なら何もしない)
    /// </summary>
    public void Initialize()
    {
        // Returns early when setup is done, when a previous call is still waiting for a callback,
        // or when no products are set. ConsumableProducts must therefore be filled in before this
        // is called.
        if (IsInitialized() || isInitializing || ConsumableProducts == null || ConsumableProducts.Length == 0)
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < ConsumableProducts.Length; i++)
        {
            if (!string.IsNullOrEmpty(ConsumableProducts[i].UnityProductId))
            {
                builder.AddProduct(ConsumableProducts[i].UnityProductId, ProductType.Consumable);
            }
        }

        // Setting this blocks a second setup while one is running. Both callbacks clear it, so a
        // retry is possible after a failure.
        isInitializing = true;
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return controller != null && extensions != null;
    }

    /// <summary>
    /// 購入 (ダイヤ購入画面の商品ボタン) : 結果は ProcessPurchase / OnPurchaseFailed に来る
    /// </summary>
    public void BuyProductID(string productId)
    {
        // Before initialization, or for an unknown ID, product is null, and the failure flag is
        // raised instead of starting a purchase.
        Product product = IsInitialized() ? controller.products.WithID(productId) : null;
        if (product != null && product.availableToPurchase)
        {
            controller.InitiatePurchase(product);
            return;
        }
        Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
        PurchaseManager.isPurchaseFailed = true;
    }

    public Product[] GetPendingProducts()
    {
        return pendingProducts.ToArray();
    }

    /// <summary>
    /// サーバー付与済みで確定したら true。未付与なら付与通信を(通信中でなければ)やり直して false
    /// </summary>
    public bool ConfirmPendingPurchase(Product product)
    {
        // A product that is not pending counts as already granted and confirmed.
        if (!pendingProducts.Contains(product))
        {
            return true;
        }

        // The grant is restarted only when no post for this product is running. A polling caller
        // gets false until StoreItemLogAdd succeeds.
        if (!grantingProducts.Contains(product))
        {
            StartCoroutine(StoreItemLogAdd(product));
        }

        return false;
    }

    /// <summary>
    /// サーバーへ購入を記録(付与)し、成功したらストアに確定を通知する
    /// </summary>
    private IEnumerator StoreItemLogAdd(Product product)
    {
        // The product is marked before the post so that calls made meanwhile don't start another
        // one. It is unmarked whether the post succeeds or fails.
        grantingProducts.Add(product);

        WWWForm form = new WWWForm();
        form.AddField("storeItemID", product.definition.id);
        form.AddField("receipt", product.receipt ?? string.Empty);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        IEnumerator coroutine = MyWebRequest.Post("storeitem/log/add", MyWebRequest.ErrorDialogType.OK, form, false);
        yield return StartCoroutine(coroutine);

        grantingProducts.Remove(product);

        // 認証エラーでも Post は true を返すので apiError も見る
        if (!(bool)coroutine.Current || NBPTMainSystem.apiError != null)
        {
            Debug.Log("storeitem/log/add 失敗 : " + product.definition.id);
            yield break;
        }

        // Confirming only after the server has recorded the purchase means an unconfirmed purchase
        // is delivered to ProcessPurchase again the next time the store initializes.
        controller.ConfirmPendingPurchase(product);
        pendingProducts.Remove(product);
        PurchaseManager.isProcessPurchase = true;
    }

    #region IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("Purchaser 初期化成功");
        this.controller = controller;
        this.extensions = extensions;
        isInitializing = false;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Purchaser 初期化失敗 : " + error);
        isInitializing = false;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("購入失敗 : " + reason);
        PurchaseManager.isPurchaseFailed = true;
    }

    /// <summary>
    /// 購入(または前回未確定分の再通知) : サーバーで付与するまで Pending のまま
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Product product = e.purchasedProduct;
        Debug.Log("購入 : " + product.definition.id);

        // A purchase that is delivered again and is already pending is not listed twice.
        if (!pendingProducts.Contains(product))
        {
            pendingProducts.Add(product);
        }

        if (!grantingProducts.Contains(product))
        {
            StartCoroutine(StoreItemLogAdd(product));
        }

        // Pending keeps the store transaction open until StoreItemLogAdd calls
        // ConfirmPendingPurchase.
        return PurchaseProcessingResult.Pending;
    }

    #endregion
}
