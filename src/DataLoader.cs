/*
 * Bootstraps the app's persistent services once per run. A single surviving instance waits for
 * DataStorage to load. Then, except on Tizen and WebGL, it starts Facebook, a Firebase Remote
 * Config fetch, Unity IAP and a leaderboard request. Purchases come back through the
 * IStoreListener callbacks, which turn ads off, grant a boost slot, save and report analytics.
 * Update polls the pending config task and turns the three "other" entries into DataStorage
 * entries. IsLoaded turns true at the end of LoadAsync, but InApp is set only later, when the
 * store calls OnInitialized.
 */
using System.Collections;
using System.Threading.Tasks;
using Facebook.Unity;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Events;
using Firebase;
using Firebase.RemoteConfig;
using Firebase.Unity.Editor;

class DataLoader : ExtMonoBeh, IStoreListener {
    public static DataLoader Instance { get; private set; }
    public static IStoreController InApp { get; private set; }
    public static IExtensionProvider InAppExt { get; private set; }
    /// <summary>
    /// Reads through Instance, so querying it before any DataLoader has run Awake throws a
    /// NullReferenceException.
    /// </summary>
    public static bool IsLoaded {
        get {
            return Instance._isLoaded;
        }
    }
    public static int TournamentFinish { get; set; }
    bool _isLoaded;
    /// <summary>
    /// Pending Remote Config fetch, polled by Update and reset to null once applied, so fetched
    /// values are applied only once.
    /// </summary>
    Task _config;

    void Awake() {
        // A second DataLoader destroys its own object at once, so only the first instance and its
        // loading coroutine survive scene loads.
        if (Instance != null) {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        StartCoroutine(LoadAsync());
    }

    IEnumerator LoadAsync() {
        FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://YOUR-FIREBASE-PROJECT.firebaseio.com/");
        // These defaults are what GetValue returns in Update when the fetch fails or a key is
        // absent remotely.
        var defaults = new System.Collections.Generic.Dictionary<string, object>();
        defaults.Add("other0", @"{""name"":""bbr"", ""icon"":""http://promo.example/icons/sparta_bbr.png"", ""url"":""https://play.google.com/store/apps/details?id=org.solmerex.wf_inap""}");
        defaults.Add("other1", @"{""name"":""tpc"", ""icon"":""http://promo.example/icons/sparta_tpc.png"", ""url"":""https://play.google.com/store/apps/details?id=org.solmerex.c1618""}");
        defaults.Add("other2", @"{""name"":""bp"", ""icon"":""http://promo.example/icons/sparta_bp.png"", ""url"":""https://play.google.com/store/apps/details?id=org.solmerex.bp""}");
        FirebaseRemoteConfig.SetDefaults(defaults);
        StartCoroutine(DataStorage.LoadAsync());
        // Polls every 0.1 s; the code below reads DataStorage.Player, so it must not run before
        // storage has loaded.
        while (!DataStorage.Loaded)
            yield return new WaitForSeconds(0.1f);
        // On Tizen and WebGL this whole block is skipped, so InApp and _config stay null there
        // while IsLoaded still becomes true.
        if (Application.platform != RuntimePlatform.TizenPlayer && Application.platform != RuntimePlatform.WebGLPlayer) {
            FB.Init(OnFacebookInit);
            yield return new WaitForSeconds(0.1f);
            // Not awaited here; Update applies the result when the task completes.
            _config = FirebaseRemoteConfig.FetchAsync();
            // Only exceptions thrown synchronously during store setup are caught; they are logged
            // so loading still finishes. Later failures arrive in OnInitializeFailed.
            try {
                InitInaps();
            } catch {
                Helper.LogError("not init inaps");
            }
            yield return new WaitForSeconds(0.1f);
            new Server().SetManager(this);
            // Falls back to "unknown" so the request always carries a vid value.
            var pid = (!string.IsNullOrEmpty(DataStorage.Player.Vid)) ? DataStorage.Player.Vid : "unknown";
            Server.GetRequest(Server.Url + "sparta?w=top100&vid=" + pid, OnTop100Loaded);
        }
        _isLoaded = true;
    }

    /// <summary>
    /// Each id registered here comes back in ProcessPurchase, where Helper.Parse turns it into the
    /// boost number.
    /// </summary>
    void InitInaps() {
        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct("org.solmerex.sparta0", ProductType.NonConsumable);
        builder.AddProduct("org.solmerex.sparta1", ProductType.NonConsumable);
        builder.AddProduct("org.solmerex.sparta2", ProductType.NonConsumable);
        builder.AddProduct("org.solmerex.sparta3", ProductType.NonConsumable);
        builder.AddProduct("org.solmerex.sparta4", ProductType.NonConsumable);
        builder.AddProduct("org.solmerex.sparta5", ProductType.NonConsumable);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        
    }

    /// <summary>
    /// Receipts are validated only on mobile when BillingMode's androidStore is "GooglePlay"; in
    /// every other case goodReceipt stays true. Both branches return Complete, so the store treats
    /// the transaction as finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        var key = e.purchasedProduct.definition.id;
        var boost = Helper.Parse(key);
        var goodReceipt = true;
        if (Application.isMobilePlatform) {
            var data = ResStorage.GetJson("BillingMode");
            var store = data.GetKey("androidStore", string.Empty);
            if (store == "GooglePlay") {
                try {
                    // Validate throws on a receipt that fails the check, which is caught below and
                    // marks the purchase bad.
                    var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
                    validator.Validate(e.purchasedProduct.receipt);
                } catch (System.Exception ex) {
                    goodReceipt = false;
                    Debug.LogError(ex.Message);
                }
            }
        }
        if (goodReceipt) {
            Analytics.CustomEvent("inapp" + boost);
            GameAnalytics.NewDesignEvent("inapp" + boost);
            // Any good purchase turns ads off. Only boost values below 5 also set a slot in
            // Boosts, so a value of 5 just sets OffAdv.
            DataStorage.Player.OffAdv = true;
            if (boost < 5)
                DataStorage.Player.Boosts[boost] = 1;
            if (!Application.isEditor)
                Saver.DoSave();
            var product = e.purchasedProduct;
            if (product.metadata != null) {
                var receipt = product.receipt;
                // The receipt's Payload field is itself a JSON string, so it is parsed a second
                // time to pull out json and signature. The price goes to GameAnalytics in minor
                // units, e.g. 0.99 becomes 99.
                var obj = utils.JSON.Parse(receipt);
                var pay = utils.JSON.Parse(obj.GetKey("Payload", string.Empty));
                var payJson = pay.GetKey("json", string.Empty);
                var payData = pay.GetKey("signature", string.Empty);
                GameAnalytics.NewBusinessEventGooglePlay(product.metadata.isoCurrencyCode, (int)(100 * product.metadata.localizedPrice), "inapp", product.definition.id, "store", payJson, payData);
                Analytics.Transaction(product.definition.id, product.metadata.localizedPrice, product.metadata.isoCurrencyCode, payJson, payData);
            }
        } else {
            // A receipt that fails validation is still completed but grants nothing; only the
            // "cheat-inapp" events are sent.
            Analytics.CustomEvent("cheat-inapp" + boost);
            GameAnalytics.NewDesignEvent("cheat-inapp" + boost);
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        // InApp and InAppExt stay null until the store calls this.
        InApp = controller;
        InAppExt = extensions;
    }

    void Update() {
		// A failed fetch also completes the task, so the values then come from the defaults set in
		// LoadAsync. Empty values are skipped.
		if (_config != null && _config.IsCompleted) {
            FirebaseRemoteConfig.ActivateFetched();
            var s = FirebaseRemoteConfig.GetValue("other0").StringValue;
            if (!string.IsNullOrEmpty(s))
                DataStorage.AddOtherGame(utils.JSON.Parse(s));
            s = FirebaseRemoteConfig.GetValue("other1").StringValue;
            if (!string.IsNullOrEmpty(s))
                DataStorage.AddOtherGame(utils.JSON.Parse(s));
            s = FirebaseRemoteConfig.GetValue("other2").StringValue;
            if (!string.IsNullOrEmpty(s))
                DataStorage.AddOtherGame(utils.JSON.Parse(s));
            _config = null;
        }
    }

    void OnApplicationPause(bool pauseStatus) {
        // On resume (pauseStatus false), Facebook is told of the activation, but only once FB is
        // initialized and never on Tizen or WebGL.
        if (!pauseStatus) {
            if (Application.platform != RuntimePlatform.TizenPlayer && Application.platform != RuntimePlatform.WebGLPlayer && FB.IsInitialized)
                FB.ActivateApp();
        }
    }

    void OnFacebookInit() {
        if (FB.IsInitialized) {
            if (Application.isMobilePlatform)
                FB.ActivateApp();
            // The higher score wins both ways. Local 120 with Facebook 90 raises the Facebook
            // entry to 120. Local 80 with Facebook 90 sets the local best to 90 and saves.
            if (!string.IsNullOrEmpty(DataStorage.Player.Vid) && FB.IsLoggedIn) {
                FacebookData.LoadUserInfo(DataStorage.Player.Vid, x => {
					if (x.Scores < DataStorage.Player.BestScore)
						x.Scores = DataStorage.Player.BestScore;
					else if (x.Scores > DataStorage.Player.BestScore) {
						DataStorage.Player.BestScore = x.Scores;
						Saver.DoSave();
					}
                    FacebookData.DoSort();
                });
            }
            // A Facebook session with no stored Vid is logged out.
            if (FB.IsLoggedIn && string.IsNullOrEmpty(DataStorage.Player.Vid))
                FB.LogOut();
        }
    }

    void OnTop100Loaded(utils.JSONNode answer) {
        if (answer == null)
            return;
        var data = answer["data"];
        if (data == null)
            return;
        var top = data.GetArray("top100");
        // For each entry, LoadUserInfo runs with no callback and GetUserInfo then fetches the
        // record. The server's score and name overwrite it, and a missing score becomes 0.
        for (var i = 0; i < top.Count; ++i) {
            var obj = top[i];
            var vid = obj.GetKey("vid", string.Empty);
            FacebookData.LoadUserInfo(vid, null);
            var info = FacebookData.GetUserInfo(vid);
            info.Scores = obj.GetInt("score", 0);
            info.SetupFromServer(obj.GetKey("name", string.Empty));
        }
    }
}
