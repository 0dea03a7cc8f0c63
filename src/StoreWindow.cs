/*
 * Shows a product store panel. ShowStore only raises the loading screen and sends the product
 * request. PopulateStoreWindow builds one row per product with localized names and the prices
 * given to GetPriceList, then opens the panel with a background fade, a scale-in and camera blur.
 * HideStore reverses the fade, scale and blur, and only when the fade completes deactivates the
 * panel and destroys the rows.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class StoreWindow : MonoBehaviour
{
	public static StoreWindow instance;
	public GameObject IAPPanel;
	public GameObject productPrefab;
    public string[] productTexts;
    public string[] pricesTexts;
    public Sprite[] icons;
    public Sprite[] dealIcons;
	public GameObject products;
	public Sprite footerSprite;

	void Awake ()
	{
		instance = this;
	}

	public void ShowStore ()
	{        
		GameManager.instance.ShowLoadingScreen ();
		BestHTTPScript.GetRequest (BestHTTPScript.SERVER_URL_PRODUCT);       
	}

    public void PopulateStoreWindow()
    {
        InitProducts (User.products);
        SpinWheel.instance.HideWheel();
        MessageDialog.instance.activePanel = IAPPanel;
        MessageDialog.instance.BGPanel.enabled = true;
        MessageDialog.instance.BGPanel.DOKill(false);
        MessageDialog.instance.BGPanel.DOFade(0.5f, 0.3f);
        transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
        Camera.main.transform.GetComponent<BlurOptimized>().enabled = true;
    }

	/// <summary>
	/// Rows are filled by position, so productTexts, pricesTexts and User.products each need at
	/// least as many entries as jsonObject. The bonus and deal flags are read from User.products,
	/// not from jsonObject.
	/// </summary>
	public void InitProducts (List<LoginProducts> jsonObject)
	{
        PopulateProductTexts ();
		for (int i = 0; i < jsonObject.Count; i++) {
			GameObject product = (GameObject)Instantiate (productPrefab, Vector3.zero, Quaternion.identity, products.transform);            
			// Rows stack downward 230 units apart from y = 600; for example, the third row (i = 2)
			// sits at 600 - 460 = 140.
			product.transform.localPosition = new Vector3 (0f, i * -230 + 600,0f);
            product.GetComponent<ProductItem>().productText.text = productTexts[i];
            product.GetComponent<ProductItem>().priceText.text = pricesTexts[i];

            // The bonus line appears only for a positive bonus amount and is hidden otherwise.
            if (User.products[i].bonus_amount > 0) {
                product.GetComponent<ProductItem>().bonusText.gameObject.SetActive(true);
                product.GetComponent<ProductItem>().bonusText.text = Localization.GetText("BONUSCOINSLOWER", new object[] { User.products[i].bonus_amount });
            }
            else
                product.GetComponent<ProductItem>().bonusText.gameObject.SetActive(false);            

            // best_deal takes priority over most_popular when both are set. With neither flag, the
            // badge image is hidden.
            if (User.products[i].best_deal)
            {
                product.GetComponent<ProductItem>().dealImage.sprite = dealIcons[0];
                product.GetComponent<ProductItem>().dealText.text = Localization.GetText("BEST_DEAL");
            }
            else if (User.products[i].most_popular)
            {
                product.GetComponent<ProductItem>().dealImage.sprite = dealIcons[1];
                product.GetComponent<ProductItem>().dealText.text = Localization.GetText("MOST_POPULAR");
            }
            else
                product.GetComponent<ProductItem>().dealImage.gameObject.SetActive(false);

			product.GetComponent<ProductItem>().index = i;

			// Only the last row gets the footer sprite as its background.
			if (i == jsonObject.Count - 1) {
				product.GetComponent<Image>().sprite = footerSprite;				
			}
		}
        // The panel height starts at 390 and grows by 230 for each row after the first; with 4
        // products it is 390 + 3 * 230 = 1080.
        GetComponent<RectTransform>().sizeDelta = new Vector2 (1076, 390 + ((jsonObject.Count - 1) * 230));
    }

    /// <summary>
    /// Fills one label per product for the current language. For any other language code, the new
    /// array keeps null entries.
    /// </summary>
    void PopulateProductTexts()
    {
        productTexts = new string[User.products.Count];
        if (Localization.LanguageCode == "English")
        {
            for (int i = 0; i < User.products.Count; i++)
            {
                productTexts[i] = User.products[i].labels.en;
            }
        }
        else if (Localization.LanguageCode == "German")
        {
            for (int i = 0; i < User.products.Count; i++)
            {
                productTexts[i] = User.products[i].labels.de;
            }
        }
        else if (Localization.LanguageCode == "Spanish")
        {
            for (int i = 0; i < User.products.Count; i++)
            {
                productTexts[i] = User.products[i].labels.es;
            }
        }
        else if (Localization.LanguageCode == "Turkish")
        {
            for (int i = 0; i < User.products.Count; i++)
            {
                productTexts[i] = User.products[i].labels.tr;
            }
        }
    }
    public void HideStore()
    {        
        // Stops any background fade still running from opening, so the fade-out doesn't compete
        // with it for the alpha value.
        MessageDialog.instance.BGPanel.DOKill(false);
        MessageDialog.instance.BGPanel.DOFade(0f, 0.3f).OnComplete(DisablePanel);
        transform.DOScale(0f, 0.3f).SetEase(Ease.OutExpo);
        Camera.main.transform.GetComponent<BlurOptimized>().enabled = false;                
    }

    /// <summary>
    /// Runs from the fade-out's completion callback. It destroys every row, so the next
    /// InitProducts starts with an empty container.
    /// </summary>
    void DisablePanel()
    {
        MessageDialog.instance.BGPanel.enabled = false;
        IAPPanel.SetActive(false);
        MessageDialog.instance.activePanel = null;
        foreach (Transform product in products.transform) {
            Destroy (product.gameObject);
        }
    }
    /// <summary>
    /// Copies the prices into a fresh array. Rows read it by index, so this has to run before
    /// InitProducts for the rows to get their prices.
    /// </summary>
    public void GetPriceList(string[] priceList)
    {
        pricesTexts = new string[priceList.Length];
        for(int i=0;i<priceList.Length;i++)
            pricesTexts[i] = priceList[i];
    }
}
