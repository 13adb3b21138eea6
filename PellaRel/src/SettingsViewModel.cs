/*
 * Wraps the in-app billing plugin for the settings screen: loading product details into Products,
 * buying one product, and restoring earlier purchases. Each method returns false while IsBusy is
 * set, connects to the billing service first, and disconnects in finally, which also runs after
 * the early return when the connection fails. Exceptions are logged and turn into a false result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmHelpers;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;

namespace PellaRel
{
	public class SettingsViewModel : MyViewModel
	{
		public ObservableRangeCollection<InAppBillingProduct> Products { get; } = new ObservableRangeCollection<InAppBillingProduct>();

		public async Task<bool> LoadProductsAsync(string[] productIdentifier)
		{
			if (IsBusy)
				return false;

			try
			{
				IsBusy = true;

				var connected = await CrossInAppBilling.Current.ConnectAsync(ItemType.InAppPurchase);

				if (!connected)
				{
					return false;
				}

				var items = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.InAppPurchase, productIdentifier);

				// ReplaceRange swaps the collection contents in one step instead of appending to
				// earlier results.
				Products.ReplaceRange(items);

				return true;
			}
			catch (Exception ex)
			{
				App.Logger.TrackException(ex);
			}
			finally
			{
				IsBusy = false;

				await CrossInAppBilling.Current.DisconnectAsync();
			}

			return false;
		}

		public async Task<bool> PurchaseProductAsync(InAppBillingProduct product)
		{
			if (IsBusy)
				return false;

			// product is dereferenced before the try, so a null product throws to the caller
			// instead of being logged.
			App.Logger.TrackEvent("purchase_request", product.ProductId, null);

			var purchased = false;

			try
			{
				IsBusy = true;

				var connected = await CrossInAppBilling.Current.ConnectAsync(ItemType.InAppPurchase);

				if (!connected)
				{
					return false;
				}

				var purchase = await CrossInAppBilling.Current.PurchaseAsync(product.ProductId, ItemType.InAppPurchase, "payload", new MyPurchaseValidator());

				// Any non-null purchase counts as success; SyncAsync runs afterwards whether or
				// not anything was bought.
				if (purchase != null)
				{
					App.Logger.TrackEvent("purchase_complete", product.ProductId, null);
					purchased = true;
				}

				await SyncAsync();
			}
			catch (Exception ex)
			{
				App.Logger.TrackException(ex);
			}
			finally
			{
				IsBusy = false;

				await CrossInAppBilling.Current.DisconnectAsync();
			}

			return purchased;
		}

		public async Task<bool> RestoreProductsAsync()
		{
			if (IsBusy)
				return false;

			App.Logger.TrackEvent("purchase_restore", null, null);

			var purchased = false;

			try
			{
				IsBusy = true;

				var connected = await CrossInAppBilling.Current.ConnectAsync(ItemType.InAppPurchase);

				if (!connected)
				{
					return false;
				}

				// Get the purchases
				var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription, new MyPurchaseValidator());

				// For Android also get the in-app products
				if (CrossDeviceInfo.Current.Platform == Platform.Android)
				{
					purchases = purchases.Concat(await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase, new MyPurchaseValidator()));
				}

				// Restoring counts as successful when at least one subscription, or on Android an
				// in-app purchase, is returned.
				if (purchases.Count() > 0)
				{
					purchased = true;
				}

				await SyncAsync();
			}
			catch (Exception ex)
			{
				App.Logger.TrackException(ex);
			}
			finally
			{
				IsBusy = false;

				await CrossInAppBilling.Current.DisconnectAsync();
			}

			return purchased;
		}
	}
}
