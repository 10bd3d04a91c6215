// Stand-in for the store's in-app billing that the DNA shop buys through. It answers as a device
// with no payment account: every purchase is unpaid, unless a test's own call sets paidAnswer.
public static class StoreBilling {
	public delegate void PurchaseFunc(bool paid, string productId, string reason);

	/// <summary>Set only by a test: the answer the store gives to a purchase.</summary>
	public static bool paidAnswer;
	static bool connected;

	public static void connect() { connected = true; }

	/// <summary>Answers at once through the callback, as the store's dialog closing would.</summary>
	public static void purchase(string productId, PurchaseFunc done) {
		if (!connected) done(false, productId, "Store not available");
		else if (!paidAnswer) done(false, productId, "Payment not completed");
		else done(true, productId, string.Empty);
	}
}
