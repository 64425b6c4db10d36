// Stand-in for the desktop billing and exit hook MainCamera: its product list is the device's store answer (the
// game's money commodities, under the payment service's ids that ProductIdInfo gives), every payment answers unpaid.
using System.Collections.Generic;
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    private static MainCamera s_instance;
    private readonly Queue<string> m_unpaid = new Queue<string>();

    public BFCallback _exitGameCallback;
    public List<Product> _products;

    public static MainCamera GetInstance()
    {
        if (s_instance == null)
        {
            GameObject go = new GameObject("MainCamera");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<MainCamera>();
            s_instance._products = new List<Product>();
            foreach (KeyValuePair<string, string> p in AndroidDevice.Products())
            {
                // A commodity the payment service has no id for (ProductIdInfo logs it) is not in its list.
                string id = ProductIdInfo.Instance.GetSDKProductId(p.Key);
                if (id.Length > 0) s_instance._products.Add(new Product { id = id, currencyId = AndroidDevice.ProductCurrency, price = p.Value });
            }
        }
        return s_instance;
    }

    // The caller files its callback under the product id right after this call, so the answer
    // (STATUS Error) goes out on the next Update, through HCallbackHelper.
    public void Pay(string productId)
    {
        Debug.Log("[MainCamera stand-in] Pay " + productId + ": unpaid");
        m_unpaid.Enqueue(productId);
    }

    // The desktop exit prompt: answered at once as confirmed.
    public void ExitGame()
    {
        Debug.Log("[MainCamera stand-in] ExitGame");
        if (_exitGameCallback != null) _exitGameCallback(new Dictionary<string, object> { { "STATUS", "OK" } });
    }

    void Update()
    {
        while (m_unpaid.Count > 0)
        {
            string id = m_unpaid.Dequeue();
            BFCallback callback = HCallbackHelper.GetCallbackObjectFromCallbackDictionary(id);
            if (callback == null) continue;
            HCallbackHelper.RemoveCallbackObjectFromCallbackDictionary(id);
            callback(new Dictionary<string, object> { { "STATUS", "Error" }, { "ID", id } });
        }
    }
}
