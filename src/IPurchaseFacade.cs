/*
 * Enums for purchase platforms with fixed ids 0 to 6, whether purchasing is supported, and the
 * outcome of a purchase request.
 */
using LitJson;

public enum PurchasePlatformId
{
	Internal = 0,
	Android = 1,
	iOS = 2,
	Windows = 3,
	SamsungStore = 4,
	AmazonStore = 5,
	NookStore = 6,
}

public enum PurchaseSupportState
{
	PENDING,
	PURCHASING_SUPPORTED,
	PURCHASING_NOT_SUPPORTED,
}

public enum PurchaseRequestResult
{
	PURCHASE_INITIATED,
	PURCHASE_FACADE_NOT_READY,
	PRODUCT_ALREADY_OWNED,
	PURCHASES_NOT_SUPPORTED,
	PRODUCT_NOT_FOUND,
	SPENDING_CAP_REACHED,
}
