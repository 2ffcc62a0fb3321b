/* Stand-in for the native mobile app tracking library: no tracking, no network; every call does nothing. */

/* The layout of MobileAppTrackerIntegration.MATItem as it is marshalled. */
typedef struct {
	const char *name;
	double unitPrice;
	int quantity;
	double revenue;
	const char *attribute1;
	const char *attribute2;
	const char *attribute3;
	const char *attribute4;
	const char *attribute5;
} MATItem;

void initNativeCode(const char *advertiserId, const char *conversionKey) {}
int measureSession(void) { return 0; }
void setSiteId(const char *siteId) {}
void measureActionWithEventItems(const char *action, const MATItem *eventItems, int eventItemCount, const char *referenceId,
	double revenue, const char *currencyCode, int transactionState, const char *receiptData, const char *receiptSignature) {}
void setPackageName(const char *packageName) {}
