// Stand-in for Unity IAP (UnityEngine.Purchasing), written from the game's calls: a billing service that is never paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		/// <summary>
		/// Only Consumable exists in this stub; Unity IAP also has NonConsumable and Subscription.
		/// </summary>
		Consumable
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public class ProductDefinition
	{
		internal ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}

		public string id { get; private set; }

		internal string storeSpecificId { get; private set; }

		internal ProductType type { get; private set; }
	}

	public class ProductMetadata
	{
		internal ProductMetadata(string priceString, decimal price, string currencyCode)
		{
			localizedPriceString = priceString;
			localizedPrice = price;
			isoCurrencyCode = currencyCode;
		}

		public string localizedPriceString { get; private set; }

		public decimal localizedPrice { get; private set; }

		public string isoCurrencyCode { get; private set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
			availableToPurchase = true;
		}

		public ProductDefinition definition { get; private set; }

		public ProductMetadata metadata { get; private set; }

		/// <summary>
		/// Always true in this stub, since the constructor sets it; Unity IAP takes it from the
		/// store's product listing.
		/// </summary>
		public bool availableToPurchase { get; private set; }

		/// <summary>The store receipt; null until the product is bought.</summary>
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		private readonly Product[] products;

		internal ProductCollection(IEnumerable<Product> products)
		{
			this.products = products.ToArray();
		}

		public Product[] all
		{
			get { return products; }
		}

		public Product WithID(string id)
		{
			return products.FirstOrDefault(p => p.definition.id == id);
		}

		public Product WithStoreSpecificID(string id)
		{
			return products.FirstOrDefault(p => p.definition.storeSpecificId == id);
		}
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct { get; private set; }
	}

	public interface IStoreController
	{
		ProductCollection products { get; }

		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension
	{
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RegisterPurchaseDeferredListener(Action<Product> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreConfiguration
	{
	}

	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey(string key);
	}

	public interface IPurchasingModule
	{
	}

	public abstract class AbstractPurchasingModule : IPurchasingModule
	{
	}

	public class StandardPurchasingModule : AbstractPurchasingModule
	{
		private static StandardPurchasingModule instance;

		private StandardPurchasingModule()
		{
		}

		public static StandardPurchasingModule Instance()
		{
			if (instance == null)
			{
				instance = new StandardPurchasingModule();
			}
			return instance;
		}
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);

		void OnInitializeFailed(InitializationFailureReason error);

		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class ConfigurationBuilder
	{
		internal readonly List<KeyValuePair<string, ProductType>> Products = new List<KeyValuePair<string, ProductType>>();
		private readonly StoreConfiguration configuration = new StoreConfiguration();

		private ConfigurationBuilder()
		{
		}

		/// <summary>
		/// The modules are ignored here; in Unity IAP they decide which store the builder
		/// configures.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			Products.RemoveAll(p => p.Key == id);
			Products.Add(new KeyValuePair<string, ProductType>(id, type));
			return this;
		}

		public T Configure<T>() where T : IStoreConfiguration
		{
			return (T)(object)configuration;
		}

		private sealed class StoreConfiguration : IGooglePlayConfiguration
		{
			/// <summary>
			/// Does nothing in this stub; Unity IAP keeps the Google Play public key for its
			/// receipt checks.
			/// </summary>
			public void SetPublicKey(string key)
			{
			}
		}
	}

	public abstract class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore.Initialize(listener, builder);
		}
	}

	/// <summary>A purchase the game asked for, and how it ended.</summary>
	public sealed class StandInPurchase
	{
		public string ProductId;
		public bool Paid;
		public PurchaseFailureReason? FailureReason;
	}

	/// <summary>
	/// The billing stand-in. It initialises with the products the game configures (prices from
	/// <see cref="Prices"/>, else <see cref="DefaultPrice"/>, in US dollars) and answers every purchase with
	/// OnPurchaseFailed(PaymentDeclined): no payment is ever made. Only a test's own call to
	/// <see cref="CompleteNextPurchaseForTest"/> makes the next purchase reach ProcessPurchase with a receipt.
	/// </summary>
	public static class StandInStore
	{
		/// <summary>Price by product id; products not listed cost <see cref="DefaultPrice"/>.</summary>
		public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>
		{
			{ "mc_coin_60", 0.99m },
			{ "mc_coin_110", 1.99m },
			{ "mc_coin_230", 3.99m },
			{ "mc_coin_500", 7.99m },
			{ "mc_coin_1100", 15.99m },
			{ "mc_coin_1650", 22.99m },
			{ "mc_starter_pack", 1.99m },
			{ "mc_toy_bundle_pack", 4.99m },
			{ "mc_super_bundle_pack", 9.99m },
			{ "mc_mega_bundle_pack", 19.99m },
			{ "mc_giant_bundle_pack", 49.99m },
			{ "mc_legendary_bundle_pack", 99.99m },
			{ "tp_coin_60_sale", 0.99m },
			{ "tp_coin_110_sale", 1.99m },
			{ "tp_coin_230_sale", 3.99m },
			{ "tp_coin_500_sale", 7.99m },
			{ "tp_coin_1100_sale", 15.99m },
			{ "tp_exclusive_199", 1.99m },
			{ "tp_exclusive_299", 2.99m },
			{ "tp_exclusive_399", 3.99m },
			{ "tp_exclusive_499", 4.99m },
			{ "tp_exclusive_599", 5.99m },
			{ "tp_exclusive_699", 6.99m },
			{ "tp_exclusive_899", 8.99m },
			{ "tp_exclusive_999", 9.99m },
			{ "tp_exclusive_1499", 14.99m },
			{ "tp_exclusive_1999", 19.99m },
			{ "tp_exclusive_2999", 29.99m },
			{ "tp_exclusive_3999", 39.99m }
		};

		public static decimal DefaultPrice = 0.99m;

		/// <summary>When set, initialisation fails with this reason (a failure path only).</summary>
		public static InitializationFailureReason? InitializeFailure;

		/// <summary>Every purchase asked for, in order.</summary>
		public static readonly List<StandInPurchase> Purchases = new List<StandInPurchase>();

		private static bool completeNextForTest;
		private static int transactions;

		/// <summary>
		/// For tests only: the next InitiatePurchase reaches ProcessPurchase with a Product that carries a
		/// receipt, instead of failing. One purchase only.
		/// </summary>
		public static void CompleteNextPurchaseForTest()
		{
			completeNextForTest = true;
		}

		public static void Reset()
		{
			completeNextForTest = false;
			transactions = 0;
			InitializeFailure = null;
			Purchases.Clear();
		}

		internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var products = builder.Products.Select(p => new Product(
				new ProductDefinition(p.Key, p.Key, p.Value),
				Metadata(p.Key))).ToList();
			InitializationFailureReason? failure = InitializeFailure;
			EngineLoop.Post(() =>
			{
				if (failure.HasValue)
				{
					listener.OnInitializeFailed(failure.Value);
				}
				else if (products.Count == 0)
				{
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				}
				else
				{
					var controller = new Controller(listener, new ProductCollection(products));
					listener.OnInitialized(controller, controller);
				}
			});
		}

		/// <summary>
		/// Prices come from the Prices table, formatted as US dollars, so mc_coin_110 at 1.99 gives
		/// "$1.99". Unity IAP takes the localized price and currency from the store.
		/// </summary>
		private static ProductMetadata Metadata(string id)
		{
			decimal price;
			if (!Prices.TryGetValue(id, out price))
			{
				price = DefaultPrice;
			}
			return new ProductMetadata("$" + price.ToString("0.00", CultureInfo.InvariantCulture), price, "USD");
		}

		/// <summary>
		/// The receipt is built here in the Google Play shape rather than issued by the store, and
		/// its signature is a fixed string. The first one after Reset gets order id
		/// GPA.0000-0000-0000-00001 and token test-token-1.
		/// </summary>
		private static string Receipt(Product product)
		{
			transactions++;
			string orderId = "GPA.0000-0000-0000-" + transactions.ToString("00000", CultureInfo.InvariantCulture);
			var purchaseData = new JObject
			{
				{ "orderId", orderId },
				{ "packageName", "com.standin.hexa" },
				{ "productId", product.definition.storeSpecificId },
				{ "purchaseTime", 0 },
				{ "purchaseState", 0 },
				{ "purchaseToken", "test-token-" + transactions.ToString(CultureInfo.InvariantCulture) }
			};
			var payload = new JObject
			{
				{ "json", purchaseData.ToString(Newtonsoft.Json.Formatting.None) },
				{ "signature", "dGVzdC1zaWduYXR1cmU=" }
			};
			var receipt = new JObject
			{
				{ "Store", "GooglePlay" },
				{ "TransactionID", orderId },
				{ "Payload", payload.ToString(Newtonsoft.Json.Formatting.None) }
			};
			return receipt.ToString(Newtonsoft.Json.Formatting.None);
		}

		private sealed class Controller : IStoreController, IExtensionProvider, IAppleExtensions
		{
			private readonly IStoreListener listener;
			private bool purchasing;

			public Controller(IStoreListener listener, ProductCollection products)
			{
				this.listener = listener;
				this.products = products;
			}

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(Product product)
			{
				var record = new StandInPurchase { ProductId = product == null ? null : product.definition.id };
				Purchases.Add(record);
				if (product == null)
				{
					// as Unity IAP: a null product is only logged
					Debug.Log("Trying to purchase null Product");
					record.FailureReason = PurchaseFailureReason.ProductUnavailable;
					return;
				}
				if (!product.availableToPurchase)
				{
					record.FailureReason = PurchaseFailureReason.ProductUnavailable;
					EngineLoop.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
					return;
				}
				if (purchasing)
				{
					record.FailureReason = PurchaseFailureReason.ExistingPurchasePending;
					EngineLoop.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
					return;
				}
				purchasing = true;
				if (completeNextForTest)
				{
					completeNextForTest = false;
					record.Paid = true;
					product.receipt = Receipt(product);
					EngineLoop.Post(() =>
					{
						purchasing = false;
						// The Complete or Pending that ProcessPurchase returns is ignored here;
						// Unity IAP delivers a Pending purchase again until the game confirms it.
						listener.ProcessPurchase(new PurchaseEventArgs(product));
					});
					return;
				}
				record.FailureReason = PurchaseFailureReason.PaymentDeclined;
				EngineLoop.Post(() =>
				{
					purchasing = false;
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				});
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return (T)(object)this;
			}

			/// <summary>
			/// The callback is never called in this stub; Unity IAP calls it when an iOS purchase
			/// is deferred, as with Ask to Buy.
			/// </summary>
			public void RegisterPurchaseDeferredListener(Action<Product> callback)
			{
			}
		}
	}
}
