// Stand-in for the studio's billing service (ZalnoviaStore): it answers unpaid, and the store's price list is not here. Plain, not the service's code.
using System.Collections.Generic;
using UnityEngine;

public class ZalnoviaStore : ZalnoviaSingleton<ZalnoviaStore>
{
	public class Product
	{
		public enum Availability
		{
			k_eNotAvailable,
			k_eAvailable,
			kPurchaseDisabled,
		}

		public string m_sProductIdentifier;
		public string m_sDescription;
		public string m_sPrice = string.Empty;
		public string m_sCurrencyCode = string.Empty;
		public string m_sCurrencySymbol = string.Empty;
		public int m_nQuantity;
		public bool m_bIsConsumable;
		public Availability m_available;
	}

	public event System.Action StoreSetup;
	public event System.Action<string> ProductSetup;
	public event System.Action<string, bool> PurchaseComplete;
	public event System.Action PurchaseHasFailed;
	// Never raised: nothing is bought, so nothing is cancelled or refunded.
#pragma warning disable 67
	public event System.Action PurchaseIsCancelled;
	public event System.Action<string> PurchaseRefund;
#pragma warning restore 67

	Dictionary<string, Product> m_products = new Dictionary<string, Product>();
	bool m_bStoreSetup;
	string m_sPendingPurchase;

	public bool IsStoreSetup
	{
		get
		{
			return m_bStoreSetup;
		}
	}

	public bool IsWaitingForPurchase
	{
		get
		{
			return m_sPendingPurchase != null;
		}
	}

	public void AddProduct(string sId, int nQuantity, bool bReplenishable)
	{
		Product product;
		if (!m_products.TryGetValue(sId, out product))
		{
			product = new Product();
			product.m_sProductIdentifier = sId;
			m_products[sId] = product;
		}
		product.m_nQuantity = nQuantity;
		product.m_bIsConsumable = bReplenishable;
	}

	public Product GetProduct(string sId)
	{
		Product product;
		m_products.TryGetValue(sId, out product);
		return product;
	}

	public Dictionary<string, Product> GetProductList()
	{
		return m_products;
	}

	public int GetProductQuantity(string sId, int nDefault)
	{
		Product product = GetProduct(sId);
		return product != null ? product.m_nQuantity : nDefault;
	}

	// The store's price list is not here: no product has a price, whatever the format.
	public string GetProductFormattedPrice(string sId, bool bWithCode, bool bRounded)
	{
		return string.Empty;
	}

	public bool IsProductAvailableInStore(string sId)
	{
		Product product = GetProduct(sId);
		return m_bStoreSetup && product != null && product.m_available == Product.Availability.k_eAvailable;
	}

	// Answers every registered product, then the store, at once.
	public void RequestProductList()
	{
		foreach (Product product in new List<Product>(m_products.Values))
		{
			if (product.m_available == Product.Availability.k_eNotAvailable)
			{
				product.m_available = Product.Availability.k_eAvailable;
			}
			if (ProductSetup != null)
			{
				ProductSetup(product.m_sProductIdentifier);
			}
		}
		m_bStoreSetup = true;
		if (StoreSetup != null)
		{
			StoreSetup();
		}
	}

	// Nothing was bought, so nothing is restored.
	public void RestorePurchases()
	{
		Debug.Log("Store: no purchases to restore");
	}

	// The purchase starts and, in the next frame, fails: nothing here takes payment.
	public bool StartPurchaseStoreProduct(string sId)
	{
		if (IsWaitingForPurchase)
		{
			return false;
		}
		m_sPendingPurchase = sId;
		Debug.Log("Store: purchase started: " + sId);
		return true;
	}

	void Update()
	{
		if (m_sPendingPurchase != null)
		{
			Debug.Log("Store: purchase failed, unpaid: " + m_sPendingPurchase);
			m_sPendingPurchase = null;
			if (PurchaseHasFailed != null)
			{
				PurchaseHasFailed();
			}
		}
	}

	// For tests only (nothing in the game or host calls it): completes a paid purchase of sId.
	public void CompletePurchaseForTest(string sId)
	{
		m_sPendingPurchase = null;
		if (PurchaseComplete != null)
		{
			PurchaseComplete(sId, true);
		}
	}
}
