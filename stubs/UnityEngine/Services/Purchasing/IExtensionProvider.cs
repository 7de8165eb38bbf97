// Stand-in for Unity IAP's UnityEngine.Purchasing.IExtensionProvider, IStoreExtension and IAppleExtensions.
using System;

namespace UnityEngine.Purchasing
{
	public interface IStoreExtension
	{
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}
}
