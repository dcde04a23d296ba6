/*
 * Drives a coin shop window with one free pack earned by watching a Chartboost rewarded video and
 * four paid packs bought through AndroidPuchase. Awake fills in amounts and prices, disables packs
 * that have no price, and subscribes to video-cache, video-complete and purchase events. OnDestroy
 * removes the same handlers, so any handler added in Awake needs a matching removal there. Click
 * handlers ignore presses on disabled packs. A completed video and a successful purchase both end
 * in ShowBoughtSuccess, which animates the gained amount. Closing is left to whatever
 * OnCloseButtonHandler is set to.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using ChartboostSDK;

namespace SolleLor
{
public class ShopWindow : MonoBehaviour
{
    public delegate void ShopCloseHandler(ShopWindow shop);
    public ShopCloseHandler OnCloseButtonHandler { get; set; }

    [SerializeField]
    public TextMeshProUGUI title;
    [SerializeField]
    public Text boughtFailed;
    [SerializeField]
    public Text watchAdd;

    [SerializeField]
    public Button smallPack;
    [SerializeField]
    public Button mediumPack;
    [SerializeField]
    public Button bigPack;
    [SerializeField]
    public Button hugePack;
    [SerializeField]
    public Button giantPack;

    [SerializeField]
    public TextMeshProUGUI smallAmountTF;
    [SerializeField]
    public TextMeshProUGUI mediumAmountTF;
    [SerializeField]
    public TextMeshProUGUI bigAmountTF;
    [SerializeField]
    public TextMeshProUGUI hugeAmountTF;
    [SerializeField]
    public TextMeshProUGUI giantAmountTF;

    [SerializeField]
    public Text smallPriceTF;
    [SerializeField]
    public Text mediumPriceTF;
    [SerializeField]
    public Text bigPriceTF;
    [SerializeField]
    public Text hugePriceTF;
    [SerializeField]
    public Text giantPriceTF;

    [SerializeField]
    public GameObject successPanel;
    [SerializeField]
    public TextMeshProUGUI successTF;
    [SerializeField]
    public Image successCoin;

    public Image DarkBg { get; set; }

    void Awake()
    {
        // The failure text starts fully transparent, and only OnBoughtFailed fades it in.
        var col = boughtFailed.color;
        col.a = 0f;
        boughtFailed.color = col;
        title.text = LocalizationManager.Instance.GetText("add_funds");
        smallAmountTF.text = Numbers.SplitNumberBy3Digits(AndroidPuchase.SmallPackCoinsAmount);
        mediumAmountTF.text = Numbers.SplitNumberBy3Digits(AndroidPuchase.MediumPackCoinsAmount);
        bigAmountTF.text = Numbers.SplitNumberBy3Digits(AndroidPuchase.BigPackCoinsAmount);
        hugeAmountTF.text = Numbers.SplitNumberBy3Digits(AndroidPuchase.HugePackCoinsAmount);
        giantAmountTF.text = Numbers.SplitNumberBy3Digits(AndroidPuchase.GiantPackCoinsAmount);

        smallPriceTF.text = LocalizationManager.Instance.GetText("free");
        // When the purchase service is not initialized, medium and big get fixed price text, while
        // huge and giant keep their scene text; all four buttons keep their scene interactable
        // state.
        if (!AndroidPuchase.Instance.IsInitialized())
        {
            mediumPriceTF.text = "50 руб.";
            bigPriceTF.text = "100 руб.";
        }
        else
        {
            mediumPriceTF.text = AndroidPuchase.Instance.GetProductLocalizedPrice("com.borodagames.panzerattackdeluxe.medium_coins_pack");
            // An empty localized price means the product is not offered, so the text says so and
            // the button is disabled, which also makes its click handler return early.
            if (mediumPriceTF.text == string.Empty)
            {
                mediumPriceTF.text = LocalizationManager.Instance.GetText("not_available");
                mediumPack.interactable = false;
            }

            bigPriceTF.text = AndroidPuchase.Instance.GetProductLocalizedPrice("com.borodagames.panzerattackdeluxe.big_coins_pack");
            if (bigPriceTF.text == string.Empty)
            {
                bigPriceTF.text = LocalizationManager.Instance.GetText("not_available");
                bigPack.interactable = false;
            }

            hugePriceTF.text = AndroidPuchase.Instance.GetProductLocalizedPrice("com.borodagames.panzerattackdeluxe.huge_coins_pack");
            if (hugePriceTF.text == string.Empty)
            {
                hugePriceTF.text = LocalizationManager.Instance.GetText("not_available");
                hugePack.interactable = false;
            }

            giantPriceTF.text = AndroidPuchase.Instance.GetProductLocalizedPrice("com.borodagames.panzerattackdeluxe.giant_coins_pack");
            if (giantPriceTF.text == string.Empty)
            {
                giantPriceTF.text = LocalizationManager.Instance.GetText("not_available");
                giantPack.interactable = false;
            }
        }

        // The free pack is enabled only while a rewarded video is ready; otherwise one is
        // requested, and OnRewardedVideoCached enables the button once it arrives.
        smallPack.interactable = AdManager.HasRewardedVideoToShow();
        if (!smallPack.interactable)
            AdManager.CacheRewardedVideo();
        SetWatchAddText();

        // subscribe to cache available event
        Chartboost.didCacheRewardedVideo += OnRewardedVideoCached;
        // subscribe to rewarded complete event
        Chartboost.didCompleteRewardedVideo += OnRewardedVideoComplete;
        AndroidPuchase.Instance.PurchaseFailed += OnBoughtFailed;
        AndroidPuchase.Instance.PurchaseSuccess += OnBoughtSuccess;

        successPanel.SetActive(false);
    }

    void OnDestroy()
    {
        // unsubscribe to cache available event
        Chartboost.didCacheRewardedVideo -= OnRewardedVideoCached;
        // unsubscribe to rewarded complete event
        Chartboost.didCompleteRewardedVideo -= OnRewardedVideoComplete;
        AndroidPuchase.Instance.PurchaseFailed -= OnBoughtFailed;
        AndroidPuchase.Instance.PurchaseSuccess -= OnBoughtSuccess;
        // Also cancels any pending HideFailed.
        CancelInvoke();
    }

    public void OnClose()
    {
        AudioManager.Instance.PlayButtonTap();
        // With no handler set, closing only plays the tap sound.
        if (OnCloseButtonHandler != null)
        {
            OnCloseButtonHandler(this);
        }
    }

    public void OnWatchAdd()
    {
        if (!smallPack.interactable)
        {
            return;
        }
        Debug.Log("SmallBuy");
        AudioManager.Instance.PlayButtonTap();
        // Caching right after showing requests the next video; the button stays enabled until
        // OnRewardedVideoComplete or OnRewardedVideoCached rechecks availability.
        AdManager.ShowRewardedVideo();
        AdManager.CacheRewardedVideo();
    }

    public void OnMediumPack()
    {
        if (!mediumPack.interactable)
        {
            return;
        }

        Debug.Log("MediumBuy");
        AndroidPuchase.Instance.BuyMediumPack();
    }

    public void OnBigPack()
    {
        if (!bigPack.interactable)
        {
            return;
        }

        Debug.Log("BigBuy");
        AndroidPuchase.Instance.BuyBigPack();
    }

    public void OnHugePack()
    {
        if (!hugePack.interactable)
        {
            return;
        }

        Debug.Log("HugeBuy");
        AndroidPuchase.Instance.BuyHugePack();
    }

    public void OnGiantPack()
    {
        if (!giantPack.interactable)
        {
            return;
        }

        Debug.Log("GiantBuy");
        AndroidPuchase.Instance.BuyGiantPack();
    }

    public void OnBoughtFailed()
    {
        boughtFailed.DOFade(1f, 0.2f);
        // Fades in over 0.2 s and starts fading out 2 s after the call; a second failure within
        // that window schedules a second HideFailed.
        Invoke("HideFailed", 2f);
    }

    private void HideFailed()
    {
        boughtFailed.DOFade(0f, 0.4f);
    }

    private void OnRewardedVideoComplete(CBLocation location, int val)
    {
        // val is the reward amount reported for the completed video and is shown as the coins
        // gained.
        ShowBoughtSuccess(val);
        smallPack.interactable = AdManager.HasRewardedVideoToShow();
        SetWatchAddText();
        if (!smallPack.interactable)
        {
            AdManager.CacheRewardedVideo();
        }
    }

    public void OnBoughtSuccess(int amount)
    {
        ShowBoughtSuccess(amount);
    }

    /// <summary>
    /// The sequence lasts about 3.3 s. The panel grows from 0.01 to 1.1 in 0.5 s while the text and
    /// coin fade in over the first 0.2 s, then shakes for 2.5 s, then grows to 3 while fading out
    /// over 0.3 s. Afterwards the panel stays active but transparent, and the next call resets its
    /// scale.
    /// </summary>
    private void ShowBoughtSuccess(int val)
    {
        successPanel.SetActive(true);
        successPanel.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        successTF.text = "+" + Numbers.SplitNumberBy3Digits(val);
        var sq = DOTween.Sequence();
        sq.Append(successPanel.transform.DOScale(1.1f, 0.5f).SetEase(Ease.OutQuad));
        sq.Join(successTF.DOFade(1f, 0.2f));
        sq.Join(successCoin.DOFade(1f, 0.2f));
        sq.Append(successPanel.transform.DOShakeScale(2.5f, 0.2f, 2, 15f, true));
        sq.Append(successPanel.transform.DOScale(3, 0.3f));
        sq.Join(successTF.DOFade(0f, 0.3f));
        sq.Join(successCoin.DOFade(0f, 0.3f));
    }

    private void OnRewardedVideoCached(CBLocation location)
    {
    	// Rechecks availability instead of assuming the newly cached video can be shown.
    	smallPack.interactable = AdManager.HasRewardedVideoToShow();
    	SetWatchAddText();
    }

    private void SetWatchAddText()
    {
        if (!smallPack.interactable)
        {
            watchAdd.text = LocalizationManager.Instance.GetText("watch_add_unavailable");
        }
        else
        {
            watchAdd.text = LocalizationManager.Instance.GetText("watch_add");
        }
    }
}

}
