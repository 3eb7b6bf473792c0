/*
 * Shop entry for the product id _sku. It shows the localized price each time it is enabled and
 * starts the purchase when the buy button is pressed. Each frame it shows the bought mark when the
 * player's boost entry for the parsed id equals 1.
 */
using UnityEngine;
using UnityEngine.UI;

internal class StoreItem : ExtMonoBeh
{
    [SerializeField]
    private string _sku;
    private UnityEngine.UI.Text _price;
    private UnityEngine.UI.Image _complete;

    private void Awake()
    {
        _price = this.GetChild<UnityEngine.UI.Text>("txt_price");
        _complete = this.GetChild<UnityEngine.UI.Image>("buy");
        var buyBtn = this.GetChild<UnityEngine.UI.Button>("btn_buy");
        buyBtn.onClick.AddListener(OnBuyClick);
    }

    private void OnBuyClick()
    {
        DataLoader.InApp.InitiatePurchase(_sku);
    }

    private void OnEnable()
    {
        _price.text = DataLoader.InApp.products.WithID(_sku).metadata.localizedPriceString;
    }

    private void Update()
    {
        _complete.gameObject.SetActive(DataStorage.Player.Boosts[_sku.Parse()] == 1);
    }
}
