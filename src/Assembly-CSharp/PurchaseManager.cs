/// <summary>
/// ダイヤ購入画面の状態 (UnityIAP・Purchaser が書き、各画面が種類を指定する)
/// </summary>
public static class PurchaseManager
{
    public enum Type
    {
        Normal,
        Affection,
        Gacha,
    };

    public class PurchaseItemData
    {
        public bool best;
        public string icon;
        public int value;
        public string title;
        public string subTitle;
        public string itemID;
        public string productID;
        public string price;
    }

    public static Type type = Type.Normal;
    public static PurchaseItemData[] purchaseItems;
    /// <summary>
    /// Purchaser sets this when a purchase can't start or the store reports a failure. Nothing in
    /// this class clears it.
    /// </summary>
    public static bool isPurchaseFailed = false;
    /// <summary>
    /// Purchaser sets this after the server has recorded a purchase and the store has been told to
    /// confirm it.
    /// </summary>
    public static bool isProcessPurchase = false;
}
