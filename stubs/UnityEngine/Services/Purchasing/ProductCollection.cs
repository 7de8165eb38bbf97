// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductCollection.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class ProductCollection
	{
		private readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

		public Product[] all { get; private set; }

		internal ProductCollection(Product[] products)
		{
			all = products;
			foreach (var product in products)
				byId[product.definition.id] = product;
		}

		public Product WithID(string id)
		{
			Product product;
			return id != null && byId.TryGetValue(id, out product) ? product : null;
		}
	}
}
