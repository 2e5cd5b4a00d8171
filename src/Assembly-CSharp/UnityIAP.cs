/*
 * Wraps Unity IAP: a lazily created singleton kept across scene loads builds the consumable
 * catalog from NBPTMainSystem.purchaseProducts, fills PurchaseManager.purchaseItems with display
 * data, and starts store initialization. Store callbacks report back through static flags on
 * NBPTMainSystem and PurchaseManager and through localized prices written into purchaseItems.
 * Initialize must complete before Purchase, since Purchase uses the Controller stored in
 * OnInitialized.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections;

public class UnityIAP : MonoBehaviour, IStoreListener
{
    private static UnityIAP mInstance = null;
    public IStoreController Controller { get; set; }
    public IExtensionProvider Extensions { get; set; }

    /// <summary>
    /// First access creates a GameObject named UnityIAP carrying this component and keeps it across
    /// scene loads; later accesses return that instance.
    /// </summary>
    public static UnityIAP Instance
    {
        get
        {
            if ( mInstance == null )
            {
                GameObject    go = new GameObject();
                go.name = "UnityIAP";
                mInstance = go.AddComponent<UnityIAP>();
                DontDestroyOnLoad(go);
            }

            Assert.NonNull( mInstance );
            return mInstance;
        }
    }

    void Start () {
    }

    void Update () {
    }

    /*
    // IAP 初期化処理. 
    */
    public void Initialize()
    {
        StandardPurchasingModule    module = StandardPurchasingModule.Instance() ;
        module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser ;

        var builder = ConfigurationBuilder.Instance( module ) ;

        // Rebuilt on each call with one entry per product, so purchaseItems and purchaseProducts
        // share indexes.
        PurchaseManager.purchaseItems = new PurchaseManager.PurchaseItemData[NBPTMainSystem.purchaseProducts.Length] ;

        for ( int i = 0 ; i < NBPTMainSystem.purchaseProducts.Length ; i++ )
        {
            PurchaseManager.purchaseItems[i] = new PurchaseManager.PurchaseItemData() ;

            // Index 4, the fifth product, is flagged best and uses an icon name with an
            // underscore; the others use the name without it, each ending in i + 1.
            if ( i == 4 )
            {
                PurchaseManager.purchaseItems[i].best = true;
                PurchaseManager.purchaseItems[i].icon = "icon_replenish" + (i + 1);
            }
            else
            {
                PurchaseManager.purchaseItems[i].best = false;
                PurchaseManager.purchaseItems[i].icon = "iconreplenish" + (i + 1);
            }

            // Display value and titles come from position, not from the store: entry i is shown as
            // i + 1 diamonds.
            PurchaseManager.purchaseItems[i].value = i + 1 ;
            PurchaseManager.purchaseItems[i].title = "ダイヤ" + (i + 1).ToString() + "個" ;
            PurchaseManager.purchaseItems[i].subTitle = string.Empty;
            PurchaseManager.purchaseItems[i].itemID = "test_diamond" + (i + 1).ToString();
            PurchaseManager.purchaseItems[i].productID = NBPTMainSystem.purchaseProducts[i].UnityProductId ;

            // Every product is registered as Consumable under its Unity product ID.
            builder.AddProduct(PurchaseManager.purchaseItems[i].productID, ProductType.Consumable);
        }


        // 初期化.
        UnityPurchasing.Initialize( this, builder );
    }

    /*
    //  商品IDで指定された商品.
    */
    public IEnumerator Purchase(string productID)
    {
        // The notify dialog is hidden here only on error; when a purchase starts it stays up.
        yield return FileManager.myDialog.ShowDialogNOTIFY("通信中です") ;

        bool    isError = false;

        try
        {
            // Controller is unset until OnInitialized runs; an exception from that is caught below
            // and reported as an error.
            var product = Controller.products.WithID( productID ) ;

            if ( product != null && product.availableToPurchase )
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                // 購入する.
                Controller.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, " +
                      "either is not found or is not available for purchase");

                isError = true ;
            }
        }
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);

            isError = true ;
        }

        // 購入戻り検査でエラーなら.
        if ( isError == true )
        {
            // Reached when the product is missing or unavailable or the call threw; the outcome of
            // a started purchase arrives later through ProcessPurchase or OnPurchaseFailed.
            yield return FileManager.myDialog.HideDialogNOTIFY() ;
            yield return FileManager.myDialog.ShowDialogOK( "エラーです" ) ;
        }
    }

    #region IStoreListener

    /*
    // ストア初期化成功.
    */
    public void OnInitialized( IStoreController controller, IExtensionProvider extensions )
    {
        Debug.Log( "成功" ) ;

        Controller = controller;
        Extensions = extensions;

        // Copies localized prices by position, so controller.products.all must be in the same
        // order as purchaseItems.
        for ( int i = 0; i < controller.products.all.Length; ++i )
        {
            PurchaseManager.purchaseItems[i].price = controller.products.all[ i ].metadata.localizedPriceString ;
            Debug.Log( "localizedPriceString = " + controller.products.all[ i ].metadata.localizedPriceString ) ;
        }

        //  IAPの初期化成功.
        NBPTMainSystem.isIAPInitialize = true ;
    }


    /*
    // ストア初期化失敗.
    */
    public void OnInitializeFailed( InitializationFailureReason error )
    {
        Debug.Log( "失敗" ) ;
        NBPTMainSystem.isIAPInitializeFailed = true ;
    }


    /*
    // 購入途中に失敗.
    */
    public void OnPurchaseFailed( Product i, PurchaseFailureReason p )
    {
        Debug.Log( "購入失敗" ) ;
        PurchaseManager.isPurchaseFailed = true ;
    }


    /*
    //  購入完了通知.
    */
    public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs e )
    {
        Debug.Log( "購入成功" ) ;

        PurchaseManager.isProcessPurchase = true ;

        // Complete tells Unity IAP the transaction is finished, so it is not delivered again;
        // isProcessPurchase is the only signal left for the purchase.
        return PurchaseProcessingResult.Complete;
    }

    #endregion
}
