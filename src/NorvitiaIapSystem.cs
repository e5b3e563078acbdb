using UnityEngine;
using System;
using UnityEngine.Cloud.Analytics;
using Norvitia;

// Norvitia In App Billing System handling
// see Unibill.cs for changes
public class NorvitiaIapSystem
	{
		#region Variables
		public const string ITEM_PACK1 = "pack1";
		
		public bool customerRequestedRestore = false;
		public bool customerRequestedPurchase = false;

		public bool didUnlockPurchase = false;

		bool billingSuccess = false;

		#endregion

		#region Constructor

		public NorvitiaIapSystem ()
		{
		}

		#endregion

		#region Singleton

		static NorvitiaIapSystem s_Instance = null;

		public static NorvitiaIapSystem Instance
		{
			get
			{
				if (s_Instance ==  null)
				{
					s_Instance = new NorvitiaIapSystem();
				}
		        return s_Instance;
			}
		}
		#endregion

		public void Setup(NorvitiaPlatform platform) {
			
			if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Desktop) {
					return;
			}

			Unibiller.onBillerReady += onBillerReady;
			Unibiller.onTransactionsRestored += onTransactionsRestored;
			Unibiller.onPurchaseCancelled += onCancelled;
			Unibiller.onPurchaseFailed += onFailed;
			Unibiller.onPurchaseCompleteEvent += onPurchased;
			
			Unibiller.Initialise();
		}
		
		public void BuyItem(string id) {
			if (billingSuccess) {
				StandaloneChecks();
				customerRequestedPurchase = true;
				Unibiller.initiatePurchase(id, string.Empty);	// NOTE: There may need to be a different payload string for each app store.  Check the Unibill documentation for details.
			} else {
				// what went wrong?
				string tmpErrorString = HasAnyErrors() ? ": " + GetLastError().ToString() : string.Empty;
				if (HasAnyErrors() && GetLastError() == UnibillError.SERVICE_UNAVAILABLE) {
					// specify In-App Purchases because the most common reason is settings restriction/disabled in settings
					tmpErrorString = " Check if In-App Purchases are Restricted/Disabled in Settings.";
				}

				// Finish Purchase						
				FinishPurchase();

				Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("purchase failed",string.Empty) + tmpErrorString, Globals.textManager.GetText("OK",string.Empty), string.Empty, ClosedMessageBox);
			}
		}
		
		public void RestoreItems() {
			if (billingSuccess) {
				StandaloneChecks();
				didUnlockPurchase = false;
				customerRequestedRestore = true;
				Unibiller.restoreTransactions();
			} else {
				// what went wrong?
				string tmpErrorString = HasAnyErrors() ? ": " + GetLastError().ToString() : string.Empty;
				if (HasAnyErrors() && GetLastError() == UnibillError.SERVICE_UNAVAILABLE) {
					// specify In-App Purchases because the most common reason is settings restriction/disabled in settings
					tmpErrorString = " Check if In-App Purchases are Restricted/Disabled in Settings.";
				}

				// Finish Purchase						
				FinishPurchase();

				Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("restore failed",string.Empty) + tmpErrorString, Globals.textManager.GetText("OK",string.Empty), string.Empty, ClosedMessageBox);
			}
		}
		
		public void SilentRestoreItems() {
			didUnlockPurchase = false;
			customerRequestedRestore = false;
			Unibiller.restoreTransactions();		
		}
		
		void StandaloneChecks() {
			
		}
		
		public void ClosedMessageBox(MessageBoxBehaviour.MSGBOX_RESULT result) {
		}
		
		public string GetItemPrice(string id) {
			if (Unibiller.Initialised && Unibiller.AllNonConsumablePurchasableItems != null) {
				foreach (PurchasableItem item in Unibiller.AllNonConsumablePurchasableItems) {
					if (item != null && item.Id.ToLower().CompareTo(id.ToLower()) == 0 && !string.IsNullOrEmpty(item.localizedPriceString)) {
						return item.localizedPriceString.Replace(",00", string.Empty).Replace(".00", string.Empty);
					}
				}				
			}
			return string.Empty;
		}
					
		public void UpdatePurchasedItems() {
			if (!Globals.savegame.rast && IsItemPurchased(ITEM_PACK1)) {
				PurchaseSuccessful(true);
			}
		}
		
		public bool IsItemPurchased(string id) {
			return Unibiller.Initialised && Unibiller.GetPurchaseCount(id) > 0;
		}
					
		
		private void FinishPurchase() {
			customerRequestedPurchase = false;
			if (Globals.menuUpgrade != null)
				Globals.menuUpgrade.FinishThePurchase();
		}

		private void PurchaseSuccessful(bool restoring) {
			if (Globals.menuUpgrade != null)
				Globals.menuUpgrade.PurchaseWasSuccessful(restoring);

			FinishPurchase();
		}
		
		private bool HasAnyErrors() {
			return Unibiller.Errors != null && Unibiller.Errors.GetUpperBound(0) >= 0;
		}
		
		private UnibillError GetLastError() {
			return Unibiller.Errors[Unibiller.Errors.GetUpperBound(0)];
		}
		
		// Callbacks
		
		
		// This will be called when Unibill has finished initialising.
		private void onBillerReady(UnibillState state) {
			UnityEngine.Debug.Log("onBillerReady:"+state);
			billingSuccess = state != UnibillState.CRITICAL_ERROR;
			if (billingSuccess) {
			
				if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon 
				    || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Blackberry 
				    || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay 
				    || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Samsung 
				    || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsPhone 
				    || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsStore) {

					// initialisation has succeeded
					SilentRestoreItems();
				}
			} else if (HasAnyErrors()) {
				UnibillError errorCode = GetLastError();
				
				// on Mac App store, errors on not a problem - still continues with full version
				if (errorCode != UnibillError.AMAZON_SERVICE_UNAVAILABLE
				    && errorCode != UnibillError.SERVICE_UNAVAILABLE
				    && errorCode != UnibillError.BILLING_UNAVAILABLE // seems to be a problem after putting app in the background a while, not sure. nevermind anyway
				) {
					// billing failed, bail
					NorvitiaExceptionHandler.Instance.CrashLog(errorCode.ToString(), "onBillerReady FAILED");
				}
			}
		}

		private void onTransactionsRestored(bool success) {
			Debug.Log("Transactions restored.");
			UpdatePurchasedItems();
			
			if (customerRequestedRestore) {
				// announce the success of the restore
				Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText(didUnlockPurchase ? "restore complete" : "restore none", string.Empty), Globals.textManager.GetText("OK",string.Empty), string.Empty, ClosedMessageBox);
			}
				
			customerRequestedRestore = false;
			FinishPurchase();
		}
		
		void onPurchased(PurchaseEvent e) {
			Debug.Log("Purchase OK: " + e.PurchasedItem.Id);
			didUnlockPurchase = true;
			PurchaseSuccessful(!customerRequestedPurchase);
			
			UnityAnalytics.Transaction(e.PurchasedItem.Id, new System.Decimal(2.99), "USD");
		}

		void onCancelled(PurchasableItem item) {
			Debug.Log("Purchase cancelled: " + item.Id);
			FinishPurchase();
		}

		void onFailed(PurchasableItem item) {
			Debug.Log("Purchase failed: " + item.Id);
			if (customerRequestedPurchase) {
				// announce the failure of the purchase if player wanted to buy something
				string tmpErrorString = HasAnyErrors() ? ": " + GetLastError().ToString() : string.Empty;
				if (HasAnyErrors() && GetLastError() == UnibillError.SERVICE_UNAVAILABLE) {
					// specify In-App Purchases because the most common reason is settings restriction/disabled in settings
					tmpErrorString = " Check if In-App Purchases are Restricted/Disabled in Settings.";
				}
				Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("PURCHASE FAILED",string.Empty) + tmpErrorString, Globals.textManager.GetText("OK",string.Empty), string.Empty, ClosedMessageBox);
			}
			FinishPurchase();
		}
	}
