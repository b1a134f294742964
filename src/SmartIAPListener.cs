/*
 * Bridges the SmartIAPAgent static store events to game state. A single persistent listener
 * subscribes to every agent event while enabled, logs each one, and acts on two of them. Completed
 * purchases are matched by exact SKU against one of two SKU sets, chosen by _company. A match adds
 * a run reward to the player's total score and pushes state to the server, refills energy, or sets
 * the ads-removed preference, after which purchaseMade notifies subscribers. Owned-item reports
 * only restore the ads-removed preference, and Awake keeps the first instance alive across scene
 * loads and starts SmartIAP.
 */
using System;
using UnityEngine;

public class SmartIAPListener : MonoBehaviour
{
    /// <summary>
    /// Selects which SKU set the purchase and ownership handlers compare against; any value other
    /// than the member tested in those handlers falls to the else branch.
    /// </summary>
    public InAPPCompany _company;
    /// <summary>
    /// Gates only the per-event diagnostic logs; the "Smart:" and "Remove Ads Restored" logs print
    /// regardless of this flag.
    /// </summary>
    private bool _debug = true;
    /// <summary>
    /// Shared across all instances and never reset here, so only the first listener to wake in the
    /// process survives, even after later scene loads.
    /// </summary>
    private static bool _instanceFound = false;
    /// <summary>
    /// Raised at the end of every completed purchase, whether or not the SKU matched a known item;
    /// it carries no data, so subscribers must read game state themselves.
    /// </summary>
    public event purchaseMadeDelegate purchaseMade;
    public delegate void purchaseMadeDelegate();

    private void Awake()
    {
        // Destroy is deferred to the end of the frame, so a duplicate still runs OnEnable and
        // subscribes, and its OnDisable removes those handlers when it is destroyed.
        if (_instanceFound)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instanceFound = true;
            DontDestroyOnLoad(this);
            // Runs before any handler is attached, since Unity calls Awake before OnEnable.
            SmartIAP.Instance();
        }
    }

    private void OnEnable()
    {
        // These are static events: every handler added here must be removed in OnDisable, or the
        // agent keeps a reference to this component after it is disabled or destroyed.
        SmartIAPAgent.OnBillingSupported += OnBillingSupported;
        SmartIAPAgent.OnSubscriptionSupported += OnSubscriptionSupported;
        SmartIAPAgent.OnItemDataReady += OnItemDataReady;
        SmartIAPAgent.OnItemDataFailed += OnItemDataFailed;
        SmartIAPAgent.OnOwnedItemReported += OnOwnedItemReported;
        SmartIAPAgent.OnPurchaseCompleted += OnPurchaseCompleted;
        SmartIAPAgent.OnPurchaseFailed += OnPurchaseFailed;
        SmartIAPAgent.OnPurchaseCancelled += OnPurchaseCancelled;
        SmartIAPAgent.OnItemAlreadyOwned += OnItemAlreadyOwned;
        SmartIAPAgent.OnPurchaseCancelledByStore += OnPurchaseCancelledByStore;
        SmartIAPAgent.OnReceiptPosted += OnReceiptPosted;
        SmartIAPAgent.OnFailedToPostReceipt += OnFailedToPostReceipt;
        SmartIAPAgent.OnStoreDetected += OnStoreDetected;
        SmartIAPAgent.OnCompletedTransactionsRestored += OnCompletedTransactionsRestored;
        SmartIAPAgent.OnCompletedTransactionsFailedToRestore += OnCompletedTransactionsFailedToRestore;
    }

    private void OnDisable()
    {
        // Mirrors OnEnable one-for-one; an event added there without a matching removal here
        // leaves a dangling subscription.
        SmartIAPAgent.OnBillingSupported -= OnBillingSupported;
        SmartIAPAgent.OnSubscriptionSupported -= OnSubscriptionSupported;
        SmartIAPAgent.OnItemDataReady -= OnItemDataReady;
        SmartIAPAgent.OnItemDataFailed -= OnItemDataFailed;
        SmartIAPAgent.OnOwnedItemReported -= OnOwnedItemReported;
        SmartIAPAgent.OnPurchaseCompleted -= OnPurchaseCompleted;
        SmartIAPAgent.OnPurchaseFailed -= OnPurchaseFailed;
        SmartIAPAgent.OnPurchaseCancelled -= OnPurchaseCancelled;
        SmartIAPAgent.OnItemAlreadyOwned -= OnItemAlreadyOwned;
        SmartIAPAgent.OnPurchaseCancelledByStore -= OnPurchaseCancelledByStore;
        SmartIAPAgent.OnReceiptPosted -= OnReceiptPosted;
        SmartIAPAgent.OnFailedToPostReceipt -= OnFailedToPostReceipt;
        SmartIAPAgent.OnStoreDetected -= OnStoreDetected;
        SmartIAPAgent.OnCompletedTransactionsRestored -= OnCompletedTransactionsRestored;
        SmartIAPAgent.OnCompletedTransactionsFailedToRestore -= OnCompletedTransactionsFailedToRestore;
    }

    // --- Event Handler
    private void OnBillingSupported(bool supported, string response)
    {
        if (_debug)
        {
            Debug.Log(this.GetType() + " - OnBillingSupported: supported -> " + supported + ", response -> " + response);
        }
    }

    private void OnSubscriptionSupported(bool supported, string response)
    {
        if (_debug)
        {
            Debug.Log(this.GetType() + " - OnSubscriptionSupported: supported -> " + supported + ", response -> " + response);
        }
    }

    private void OnStoreDetected(SmartIAPStoreType store)
    {
        if (_debug)
        {
            Debug.Log(this.GetType() + " - OnStoreDetected Fired. Detected Store -> " + store.ToString());
        }
    }

    private void OnItemDataReady()
    {
        if (_debug)
        {
            Debug.Log(this.GetType() + " - OnItemDataReady() Fired.");
        }
    }

    private void OnItemDataFailed(string err)
    {
        if (_debug)
        {
            Debug.Log(this.GetType() + " - OnItemDataFailed Fired. Err -> " + err);
        }
    }

    private void OnOwnedItemReported(string sku)
    {
        if (_debug)
        {
            Debug.Log(this.GetType() + " - OnOwnedItemReported(" + sku + ") Fired.");
        }
        if (_company == InAPPCompany.Supercricket)
        {
            // GetInt returns 0 when the key is absent, so the first report sets the flag; later
            // reports of the same SKU skip both the write and the log.
            if(sku.Equals("com.beltenor.supercricket.removeads") && PlayerPrefs.GetInt("AdsRemovedKey") != 1)
            {
                Debug.Log("Remove Ads Restored");
                PlayerPrefs.SetInt("AdsRemovedKey", 1);
            }
        }
        else
        {
            if(sku.Equals("com.norrarix.super.cricket.free.removeads") && PlayerPrefs.GetInt("AdsRemovedKey") != 1)
            {
                Debug.Log("Remove Ads Restored");
                PlayerPrefs.SetInt("AdsRemovedKey", 1);
            }
        }
    }

    private void OnPurchaseCompleted(SmartIAPReceipt receipt)
    {
        if (_debug)
        {
            Debug.Log(this.GetType() + " - OnPurchaseCompleted Fired.\n{\n" +
                  "  sku -> " + receipt.sku + ", \n" +
                  "  purchaseTime -> " + receipt.purchaseTime.ToString() + ", \n" +
                  "  orderId -> " + receipt.orderId + ", \n" +
                  "  purchaseToken -> (hidden), \n" +
                  "  purchaseState -> " + receipt.purchaseState + ", \n" +
                  "  packageName -> " + receipt.packageName + ", \n" +
                  "  originalJson -> (hidden), \n" +
                  "  developerPayload -> " + receipt.developerPayload + ", \n" +
                  "  data -> (hidden)\n}\n");
        }
        
        // Each check below is an independent exact, case-sensitive comparison; since the SKUs
        // differ, at most one block runs, and an unlisted SKU grants nothing but still reaches
        // purchaseMade.
        if(_company == InAPPCompany.Supercricket)
        {
        	if(receipt.sku.Equals("com.beltenor.supercricket.asiacupruns"))
	        {
                Debug.Log("Smart: Purchased asiacuprunsb");
	            // The reward is looked up by display name in metadata, not by SKU, and added to
	            // the total: a Reward of 5000 on a TotalScore of 1200 gives 6200. The server
	            // update follows so the new score is also stored remotely.
	            GameState.Instance.Player.TotalScore += Singleton<GameDataHandler>.Instance.MetaData.GetInAppByName("Asia Cup of Runs").Reward;
	            Singleton<GameDataHandler>.Instance.UpdateGameStateOnServer();
	        }

	        if(receipt.sku.Equals("com.beltenor.supercricket.championstrophyruns"))
	        {
                Debug.Log("Smart: Purchased championstrophyrunsb");
	            GameState.Instance.Player.TotalScore += Singleton<GameDataHandler>.Instance.MetaData.GetInAppByName("Champions Trophy of Runs").Reward;
	            Singleton<GameDataHandler>.Instance.UpdateGameStateOnServer();
	        }

	        if(receipt.sku.Equals("com.beltenor.supercricket.ashesruns"))
	        {
                Debug.Log("Smart: Purchased ashesrunsb");
	            GameState.Instance.Player.TotalScore += Singleton<GameDataHandler>.Instance.MetaData.GetInAppByName("Ashes of Runs").Reward;
	            Singleton<GameDataHandler>.Instance.UpdateGameStateOnServer();
	        }

	        if(receipt.sku.Equals("com.beltenor.supercricket.t20worldcupruns"))
	        {
                Debug.Log("Smart: Purchased t20worldcupruns");
	            GameState.Instance.Player.TotalScore += Singleton<GameDataHandler>.Instance.MetaData.GetInAppByName("T20 World Cup of Runs").Reward;
	            Singleton<GameDataHandler>.Instance.UpdateGameStateOnServer();
	        }

	        if(receipt.sku.Equals("com.beltenor.supercricket.worldcupruns"))
	        {
                Debug.Log("Smart: Purchased worldcuprunsb");
	            GameState.Instance.Player.TotalScore += Singleton<GameDataHandler>.Instance.MetaData.GetInAppByName("World Cup of Runs").Reward;
	            Singleton<GameDataHandler>.Instance.UpdateGameStateOnServer();
	        }
	        
	        if(receipt.sku.Equals("com.beltenor.supercricket.energyrefill")){
                Debug.Log("Smart: Purchased energybarrefill");
	            // Assigns rather than adds: energy of 3 becomes 10, and energy already at 10 stays
	            // 10; no server update is made for this item.
	            GameState.Instance.PlayerEnergy = 10;
	        }
	        
	        if(receipt.sku.Equals("com.beltenor.supercricket.removeads")){    
                Debug.Log("Smart: Purchased removeads");
	            // Uses the same key that OnOwnedItemReported checks, so a later ownership report
	            // finds 1 and does nothing.
	            PlayerPrefs.SetInt("AdsRemovedKey", 1);
	        }
        }
        else
        {
        	// Grants the same seven items with the same effects as the branch above, only under
        	// the other SKU prefix; a change to one item's effect should be made in both branches.
        	if(receipt.sku.Equals("com.norrarix.super.cricket.free.asiacupruns"))
	        {
                Debug.Log("Smart: Purchased asiacuprunsb");
	            GameState.Instance.Player.TotalScore += Singleton<GameDataHandler>.Instance.MetaData.GetInAppByName("Asia Cup of Runs").Reward;
	            Singleton<GameDataHandler>.Instance.UpdateGameStateOnServer();
	        }

	        if(receipt.sku.Equals("com.norrarix.super.cricket.free.championstrophyruns"))
	        {
                Debug.Log("Smart: Purchased championstrophyrunsb");
	            GameState.Instance.Player.TotalScore += Singleton<GameDataHandler>.Instance.MetaData.GetInAppByName("Champions Trophy of Runs").Reward;
	            Singleton<GameDataHandler>.Instance.UpdateGameStateOnServer();
	        }

	        if(receipt.sku.Equals("com.norrarix.super.cricket.free.ashesruns"))
	        {
                Debug.Log("Smart: Purchased ashesrunsb");
	            GameState.Instance.Player.TotalScore += Singleton<GameDataHandler>.Instance.MetaData.GetInAppByName("Ashes of Runs").Reward;
	            Singleton<GameDataHandler>.Instance.UpdateGameStateOnServer();
	        }

	        if(receipt.sku.Equals("com.norrarix.super.cricket.free.t20worldcupruns"))
	        {
                Debug.Log("Smart: Purchased t20worldcupruns");
	            GameState.Instance.Player.TotalScore += Singleton<GameDataHandler>.Instance.MetaData.GetInAppByName("T20 World Cup of Runs").Reward;
	            Singleton<GameDataHandler>.Instance.UpdateGameStateOnServer();
	        }

	        if(receipt.sku.Equals("com.norrarix.super.cricket.free.worldcupruns"))
	        {
                Debug.Log("Smart: Purchased worldcuprunsb");
	            GameState.Instance.Player.TotalScore += Singleton<GameDataHandler>.Instance.MetaData.GetInAppByName("World Cup of Runs").Reward;
	            Singleton<GameDataHandler>.Instance.UpdateGameStateOnServer();
	        }

	        if(receipt.sku.Equals("com.norrarix.super.cricket.free.energyrefill")){
                Debug.Log("Smart: Purchased energybarrefill");
	            GameState.Instance.PlayerEnergy = 10;
	        }
	        
	        if(receipt.sku.Equals("com.norrarix.super.cricket.free.removeads")){    
                Debug.Log("Smart: Purchased removeads");
	            PlayerPrefs.SetInt("AdsRemovedKey", 1);
	        }
        }
        // Invoked after any reward has been applied, so subscribers already see the updated score,
        // energy or ads flag.
        purchaseMade();
    }
    
    /// <summary>
    /// Failure, cancel and store-cancel handlers only log; nothing needs rolling back because
    /// nothing is granted until OnPurchaseCompleted.
    /// </summary>
    private void OnPurchaseFailed(string sku, string err)
    {
        if (_debug)
        {
            Debug.Log(this.GetType() + " - OnPurchaseFailed Fired. sku -> " + sku + ", err -> " + err);
        }
    }

    private void OnPurchaseCancelled(string sku)
    {
        if (_debug)
        {
            Debug.Log(this.GetType() + " - OnPurchaseCancelled Fired. sku -> " + sku);
        }
    }

    /// <summary>
    /// An already-owned report only logs; the ads flag is restored through OnOwnedItemReported
    /// instead.
    /// </summary>
    private void OnItemAlreadyOwned(string sku)
    {
        if (_debug)
        {
            Debug.Log(this.GetType() + " - OnItemAlreadyOwned(" + sku + ") Fired.");
        }
    }

    private void OnPurchaseCancelledByStore(string sku)
    {
        if (_debug)
        {
            Debug.Log(this.GetType() + " - OnPurchaseCancelledByStore: sku -> " + sku);
        }
    }

    /// <summary>
    /// Receipt-post outcomes are logged only; purchase rewards are applied in OnPurchaseCompleted
    /// without waiting for this response.
    /// </summary>
    private void OnReceiptPosted(string response)
    {
        if (_debug)
        {
            Debug.Log(this.GetType() + " - OnReceiptPosted Fired. Server Response: " + response);
        }
    }

    private void OnFailedToPostReceipt(string err)
    {
        if (_debug)
        {
            Debug.Log(this.GetType() + " - OnFailedToPostReceipt Fired. Err: " + err);
        }
    }

    /// <summary>
    /// Logs only; restore completion changes no game state here.
    /// </summary>
    private void OnCompletedTransactionsRestored()
    {
        if (_debug)
        {
            Debug.Log(this.GetType() + " - OnCompletedTransactionsRestored() Fired.");
        }
    }

    private void OnCompletedTransactionsFailedToRestore(string err)
    {
        if (_debug)
        {
            Debug.Log(this.GetType() + " - OnCompletedTransactionsFailedToRestore Fired. err -> " + err);
        }
    }
    
    /// <summary>
    /// Receives a service response and ignores its contents apart from this log line.
    /// </summary>
    private void OnStateSaveAfterPurchase(Caldenia.Services.ServiceResponse response){
        Debug.Log("SmartIAP State Saved");
    }
}
