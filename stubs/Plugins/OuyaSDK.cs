// Stand-in for the game console's SDK plug-in (billing and controller), not rebuilt: in-app
// purchase answers at once from what a test has granted (nothing by default: unpaid), and no
// controller is attached.
using System.Collections.Generic;
using UnityEngine;

public static class OuyaSDK
{
    public interface IMenuButtonUpListener
    {
        void OuyaMenuButtonUp();
    }

    public interface IMenuAppearingListener
    {
        void OuyaMenuAppearing();
    }

    public interface IPauseListener
    {
        void OuyaOnPause();
    }

    public interface IResumeListener
    {
        void OuyaOnResume();
    }

    public interface IFetchGamerUUIDListener
    {
        void OuyaFetchGamerUUIDOnSuccess(string gamerUUID);
        void OuyaFetchGamerUUIDOnFailure(int errorCode, string errorMessage);
        void OuyaFetchGamerUUIDOnCancel();
    }

    public interface IGetProductsListener
    {
        void OuyaGetProductsOnSuccess(List<Product> products);
        void OuyaGetProductsOnFailure(int errorCode, string errorMessage);
        void OuyaGetProductsOnCancel();
    }

    public interface IPurchaseListener
    {
        void OuyaPurchaseOnSuccess(Product product);
        void OuyaPurchaseOnFailure(int errorCode, string errorMessage);
        void OuyaPurchaseOnCancel();
    }

    public interface IGetReceiptsListener
    {
        void OuyaGetReceiptsOnSuccess(List<Receipt> receipts);
        void OuyaGetReceiptsOnFailure(int errorCode, string errorMessage);
        void OuyaGetReceiptsOnCancel();
    }

    public enum OuyaPlayer
    {
        player1 = 1
    }

    public class Product
    {
        public string identifier;
    }

    public class Receipt
    {
        public string identifier;
    }

    public class Purchasable
    {
        public string productId;

        public Purchasable(string productId)
        {
            this.productId = productId;
        }

        public static explicit operator Purchasable(string productId)
        {
            return new Purchasable(productId);
        }
    }

    private static readonly List<object> s_listeners = new List<object>();
    private static readonly List<string> s_granted = new List<string>();

    /// <summary>
    /// Not part of the SDK: a test's own call that makes the store count the product as bought.
    /// </summary>
    public static void GrantForTest(string productId)
    {
        s_granted.Add(productId);
    }

    /// <summary>Not part of the SDK: forgets what a test granted.</summary>
    public static void ResetForTest()
    {
        s_granted.Clear();
    }

    private static List<T> Listeners<T>()
    {
        List<T> found = new List<T>();
        foreach (object o in s_listeners.ToArray())
        {
            if (o is T)
            {
                found.Add((T)o);
            }
        }
        return found;
    }

    private static void Register(object listener)
    {
        if (!s_listeners.Contains(listener))
        {
            s_listeners.Add(listener);
        }
    }

    public static bool isIAPInitComplete()
    {
        return true;
    }

    public static void fetchGamerUUID()
    {
        foreach (IFetchGamerUUIDListener l in Listeners<IFetchGamerUUIDListener>())
        {
            // Each listener gets the same fixed id at once, with no account involved; the SDK
            // reports the signed-in gamer's own id, and only later, through its callbacks.
            l.OuyaFetchGamerUUIDOnSuccess("stand-in-gamer");
        }
    }

    public static void requestProductList(List<Purchasable> purchasables)
    {
        List<Product> products = new List<Product>();
        foreach (Purchasable p in purchasables)
        {
            Product product = new Product();
            // Every requested id comes back as a product, whether or not the store sells it,
            // carrying nothing but its identifier; the SDK answers with the store's own product
            // entries, which include a name and a price.
            product.identifier = p.productId;
            products.Add(product);
        }
        foreach (IGetProductsListener l in Listeners<IGetProductsListener>())
        {
            l.OuyaGetProductsOnSuccess(products);
        }
    }

    public static void requestReceiptList()
    {
        List<Receipt> receipts = new List<Receipt>();
        foreach (string id in s_granted)
        {
            Receipt receipt = new Receipt();
            receipt.identifier = id;
            receipts.Add(receipt);
        }
        foreach (IGetReceiptsListener l in Listeners<IGetReceiptsListener>())
        {
            l.OuyaGetReceiptsOnSuccess(receipts);
        }
    }

    /// <summary>Succeeds only for a product that a test granted; else the purchase fails (unpaid).</summary>
    public static void requestPurchase(Purchasable purchasable)
    {
        foreach (IPurchaseListener l in Listeners<IPurchaseListener>())
        {
            if (s_granted.Contains(purchasable.productId))
            {
                Product product = new Product();
                product.identifier = purchasable.productId;
                l.OuyaPurchaseOnSuccess(product);
            }
            else
            {
                l.OuyaPurchaseOnFailure(1, "Purchase not completed");
            }
        }
    }

    public static void registerMenuButtonUpListener(IMenuButtonUpListener listener) { Register(listener); }
    public static void registerMenuAppearingListener(IMenuAppearingListener listener) { Register(listener); }
    public static void registerPauseListener(IPauseListener listener) { Register(listener); }
    public static void registerResumeListener(IResumeListener listener) { Register(listener); }
    public static void registerFetchGamerUUIDListener(IFetchGamerUUIDListener listener) { Register(listener); }
    public static void registerGetProductsListener(IGetProductsListener listener) { Register(listener); }
    public static void registerPurchaseListener(IPurchaseListener listener) { Register(listener); }
    public static void registerGetReceiptsListener(IGetReceiptsListener listener) { Register(listener); }

    /// <summary>
    /// One list holds every listener, so unregistering any kind drops the object; the game
    /// unregisters all kinds together when the object goes.
    /// </summary>
    public static void unregisterMenuButtonUpListener(IMenuButtonUpListener listener) { s_listeners.Remove(listener); }
    public static void unregisterMenuAppearingListener(IMenuAppearingListener listener) { s_listeners.Remove(listener); }
    public static void unregisterPauseListener(IPauseListener listener) { s_listeners.Remove(listener); }
    public static void unregisterResumeListener(IResumeListener listener) { s_listeners.Remove(listener); }
    public static void unregisterFetchGamerUUIDListener(IFetchGamerUUIDListener listener) { s_listeners.Remove(listener); }
    public static void unregisterGetProductsListener(IGetProductsListener listener) { s_listeners.Remove(listener); }
    public static void unregisterPurchaseListener(IPurchaseListener listener) { s_listeners.Remove(listener); }
    public static void unregisterGetReceiptsListener(IGetReceiptsListener listener) { s_listeners.Remove(listener); }
}

/// <summary>The SDK's scene object: the product ids the game sells.</summary>
public class OuyaGameObject : MonoBehaviour
{
    public static OuyaGameObject Singleton;
    public string[] Purchasables = new string[0];

    void Awake()
    {
        Singleton = this;
    }
}

/// <summary>The SDK's controller input: no controller is attached.</summary>
public class OuyaInputManager
{
    public static bool GetButtonDown(string inputName, OuyaSDK.OuyaPlayer player)
    {
        return false;
    }

    public static float GetAxis(string inputName, OuyaSDK.OuyaPlayer player)
    {
        return 0f;
    }

    public static void initKeyStates()
    {
    }
}
