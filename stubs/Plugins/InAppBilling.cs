/*
 * Stand-in for Plugin.InAppBilling: the store is reachable and lists the products asked for by id,
 * but it answers unpaid: no purchase goes through and none is restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling.Abstractions
{
	public enum ItemType
	{
		InAppPurchase,
		Subscription
	}

	public class InAppBillingProduct
	{
		public string ProductId { get; set; }
		public string Name { get; set; }
		public string LocalizedPrice { get; set; }
	}

	public class InAppBillingPurchase
	{
		public string ProductId { get; set; }
	}

	public interface IInAppBillingVerifyPurchase
	{
		Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
	}
}

namespace Plugin.InAppBilling
{
	public class InAppBilling
	{
		public bool IsConnected { get; private set; }

		/// <summary>
		/// The product ids whose purchase the app asked for.
		/// </summary>
		public List<string> PurchaseRequests { get; } = new List<string>();

		public Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase)
		{
			IsConnected = true;
			return Task.FromResult(true);
		}

		public Task DisconnectAsync()
		{
			IsConnected = false;
			return Task.CompletedTask;
		}

		public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
		{
			// The store lists each product under the last part of its id, at one price.
			return Task.FromResult(productIds.Select(id => new InAppBillingProduct
			{
				ProductId = id,
				Name = id.Substring(id.LastIndexOf('.') + 1),
				LocalizedPrice = "1.99 €"
			}));
		}

		public virtual Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase = null)
		{
			PurchaseRequests.Add(productId);
			Console.WriteLine($"[billing] purchase of {productId} not paid");
			return Task.FromResult<InAppBillingPurchase>(null);
		}

		public virtual Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null)
		{
			return Task.FromResult(Enumerable.Empty<InAppBillingPurchase>());
		}
	}

	public static class CrossInAppBilling
	{
		static InAppBilling current;
		public static InAppBilling Current
		{
			get { return current ?? (current = new InAppBilling()); }
			set { current = value; }
		}
	}
}
