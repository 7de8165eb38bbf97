// Stand-in for the platform billing store behind Unity IAP: nothing is paid, so products have no receipt, purchases are
// declined and a restore finds nothing; only a test's call to ApproveNextPurchaseForTest makes the next purchase succeed.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		private static bool approveNext;

		private readonly IStoreListener listener;
		private readonly ProductCollection collection;

		public static void ApproveNextPurchaseForTest()
		{
			approveNext = true;
		}

		internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
		{
			this.listener = listener;
			var products = new Product[definitions.Count];
			for (int i = 0; i < products.Length; i++)
				products[i] = new Product(definitions[i], true);
			collection = new ProductCollection(products);
		}

		internal void Initialize()
		{
			if (collection.all.Length == 0)
			{
				Debug.Log("Purchasing: no products to initialise");
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			Debug.Log("Purchasing: initialised with " + collection.all.Length + " products");
			listener.OnInitialized(this, this);
		}

		public ProductCollection products { get { return collection; } }

		public void InitiatePurchase(string productId)
		{
			var product = collection.WithID(productId);
			InitiatePurchase(product ?? new Product(new ProductDefinition(productId, ProductType.Consumable), false));
		}

		public void InitiatePurchase(Product product)
		{
			ServiceRunner.Later(() => Purchase(product));
		}

		private void Purchase(Product product)
		{
			if (!product.availableToPurchase)
			{
				Debug.Log("Purchasing: " + product.definition.id + " failed: ProductUnavailable");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (!approveNext)
			{
				Debug.Log("Purchasing: " + product.definition.id + " failed: PaymentDeclined");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			approveNext = false;
			product.transactionID = Guid.NewGuid().ToString("N");
			product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
			Debug.Log("Purchasing: " + product.definition.id + " approved");
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		/// <summary>
		/// Does nothing here, because this store keeps no pending transactions. The result of
		/// ProcessPurchase is never read either.
		/// </summary>
		public void ConfirmPendingPurchase(Product product)
		{
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			return this is T extension ? extension : default(T);
		}

		/// <summary>
		/// Always reports success with nothing restored, and no ProcessPurchase call follows, since
		/// no purchase is ever kept.
		/// </summary>
		public void RestoreTransactions(Action<bool> callback)
		{
			Debug.Log("Purchasing: restore found no purchases");
			ServiceRunner.Later(() => callback(true));
		}
	}
}
