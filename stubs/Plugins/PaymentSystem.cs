// Stand-in for the game's billing wrapper and the store behind it: the store answers unpaid unless a test approves.
using System;
using System.Collections.Generic;

public static class PaymentSystem
{
	// Set by a test to let the store approve a purchase (gets the product id).
	public static Func<string, bool> testPurchaseApproves;

	// Set by the scene code to Gameplay.OnAdFreeBoostsPurchased: the permanent effect of a purchase or restore.
	public static Action purchaseCompleted;

	private static readonly HashSet<string> s_Owned = new HashSet<string>();

	public static string GetAdFreeBoostsPriceString()
	{
		return "$1.99";
	}

	public static bool IsConnected()
	{
		return true;
	}

	public static void PurchaseProduct(string productId, Action onSuccess, Action<string> onError)
	{
		if (testPurchaseApproves == null || !testPurchaseApproves(productId))
		{
			onError("The purchase was not completed.");
			return;
		}
		s_Owned.Add(productId);
		purchaseCompleted?.Invoke();
		onSuccess();
	}

	// Restores only what an approved purchase bought in this run.
	public static void RestorePurchases(Action onSuccess, Action<string> onError)
	{
		if (s_Owned.Count == 0)
		{
			onError("There are no purchases to restore.");
			return;
		}
		purchaseCompleted?.Invoke();
		onSuccess();
	}
}
