// Stand-in for Unity IAP's UnityEngine.Purchasing.UnityPurchasing (the store answers through the unpaid StandInStore).
namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new StandInStore(listener, builder.definitions);
			ServiceRunner.Later(store.Initialize);
		}
	}
}
