/*
 * Drives a dialog where the player picks how many infantry and tanks to send from one province to
 * another and whether to attack normally or on a paid forced march. Awake finds the two slider
 * groups and the buttons by child path and hides both sliders. The caller then shows the sliders
 * it needs and sets the maximum counts, province labels and game state. Each slider change,
 * whether dragged or stepped by the OnInf/OnTank message handlers, turns the slider fraction into
 * a unit count and reprices the forced march from the premium offers in the game state. Attacking
 * broadcasts OnArmyAttack with the chosen counts and a forced-march flag, then destroys the
 * dialog, whose OnDestroy broadcasts OnFreeMapInput.
 */
using UnityEngine;
using System;

public class ArmyAttackView : MonoBehaviour
{

    /// <summary>
    /// Infantry slider group. All these references are found by child path in Awake, so if a child
    /// is renamed in the prefab, FindChild returns null and Awake throws.
    /// </summary>
    private GameObject sliderInfantry;
    private GameObject sliderInfantryLabel;
    private GameObject sliderInfantryParent;
    private GameObject infantryThumbInfoBubble;
    private GameObject infantryThumbInfoLabel;

    private UISlider iSlider;
    private UILabel iCountLabel;
    private UILabel priceLabel;
    
    private GameState gameState;
    private GameObject sliderTank;
    private GameObject sliderTankLabel;
    private GameObject sliderTankParent;
    private GameObject tankThumbInfoBubble;
    private GameObject tankThumbInfoLabel;
    private UISlider tSlider;
    private UILabel tCountLabel;

    private GameObject speedUpButtonLabel;
    private GameObject buttonPremium;
    private GameObject buttonAttack;

    /// <summary>
    /// currentInfantryCount is the maximum, set by SetInitInfantryCount and mapped to the slider's
    /// 1.0 end. changedInfantryCount is the count picked on the slider and the one broadcast on
    /// attack. The tank pair works the same way.
    /// </summary>
    private int currentInfantryCount;
    private int changedInfantryCount;
    private int currentTankCount;
    private int changedTankCount;
    private float premiumFactor;
    

    public UILabel from;
    public UILabel to;
    
    
    /// <summary>
    /// Tank-side colliders that ShowTankSlider(false) turns off together with the hidden tank
    /// slider.
    /// </summary>
    public BoxCollider tankLeft;
    public BoxCollider tankRight;
    
    private void Awake()
    {
        // setup slider
        sliderInfantry = transform.FindChild("SliderInfantry/Slider").gameObject;
        sliderInfantryLabel = transform.FindChild("SliderInfantry/UnitCount").gameObject;
        iCountLabel = sliderInfantryLabel.GetComponent<UILabel>();
        sliderInfantryParent = sliderInfantry.transform.parent.gameObject;
        infantryThumbInfoBubble = transform.FindChild("SliderInfantry/Thumb/ThumbInfoBubble").gameObject;
        // The thumb's info bubble and label start hidden. The whole group stays hidden until
        // ShowInfantrySlider(true).
        NGUITools.SetActive(infantryThumbInfoBubble, false);
        infantryThumbInfoLabel = transform.FindChild("SliderInfantry/Thumb/ThumbInfoLabel").gameObject;
        NGUITools.SetActive(infantryThumbInfoLabel, false);
        iSlider = sliderInfantry.GetComponent<UISlider>();
        // Every value change of the slider, from dragging or from the step handlers assigning
        // value, runs OnInfantryValueChanged.
        EventDelegate.Add(iSlider.onChange, OnInfantryValueChanged);
        NGUITools.SetActive(sliderInfantryParent, false);

        sliderTank = transform.FindChild("SliderTank/Slider").gameObject;
        sliderTankLabel = transform.FindChild("SliderTank/UnitCount").gameObject;
        tCountLabel = sliderTankLabel.GetComponent<UILabel>();
        sliderTankParent = sliderTank.transform.parent.gameObject;
        tankThumbInfoBubble = transform.FindChild("SliderTank/Thumb/ThumbInfoBubble").gameObject;
        NGUITools.SetActive(tankThumbInfoBubble, false);
        tankThumbInfoLabel = transform.FindChild("SliderTank/Thumb/ThumbInfoLabel").gameObject;
        NGUITools.SetActive(tankThumbInfoLabel, false);
        tSlider = sliderTank.GetComponent<UISlider>();
        EventDelegate.Add(tSlider.onChange, OnTankValueChanged);
        NGUITools.SetActive(sliderTankParent, false);

        // setup speedup button
        speedUpButtonLabel = transform.FindChild("ButtonPremium/Price").gameObject;
        this.priceLabel = this.speedUpButtonLabel.GetComponent<UILabel>();
        // Placeholder price until UpdatePrice sees a non-zero selection.
        priceLabel.text = "---";
        buttonPremium = transform.FindChild("ButtonPremium").gameObject;
        buttonAttack = this.transform.FindChild("ButtonAttack").gameObject;
    }


    /// <summary>
    /// Showing the group also re-hides the thumb bubble and label. Hiding leaves the count fields
    /// untouched, so a hidden slider still contributes its last changed count.
    /// </summary>
    public void ShowInfantrySlider(bool isInfantrySlider)
    {
        if (isInfantrySlider)
        {
            // show slider
            NGUITools.SetActive(sliderInfantryParent, true);
            NGUITools.SetActive(infantryThumbInfoBubble, false);
            NGUITools.SetActive(infantryThumbInfoLabel, false);
        }
        else
        {
            // hide infantry slider
            NGUITools.SetActive(sliderInfantryParent, false);
        }
    }


    /// <summary>
    /// Sets the maximum to size and puts the slider at its full end, so the default selection is
    /// all units, and the label shows size directly. Slider changes reach UpdatePrice, which reads
    /// gameState, so the game state must be set before the sliders move.
    /// </summary>
    public void SetInitInfantryCount(int size)
    {
        currentInfantryCount = size;
        iSlider.value = 1;
        iCountLabel.text = size.ToString();
    }


    /// <summary>
    /// Maps the slider fraction onto 0..currentInfantryCount and rounds to the nearest unit. With a
    /// maximum of 10 and a value of 0.34, 3.4 rounds to 3. That count is priced together with the
    /// tank count last kept from the other slider.
    /// </summary>
    void OnInfantryValueChanged()
    {
        float ccount = (float)currentInfantryCount;
        float cval = ccount * iSlider.value;
        int val = Mathf.RoundToInt(cval);
        changedInfantryCount = val;
        iCountLabel.text = val.ToString();

        UpdatePrice(val, changedTankCount);
    }

    /// <summary>
    /// Hiding the tank group also disables tankLeft and tankRight. Showing it does not re-enable
    /// them.
    /// </summary>
    public void ShowTankSlider(bool isTankSlider)
    {
        if (isTankSlider)
        {
            // show slider
            NGUITools.SetActive(sliderTankParent, true);
            NGUITools.SetActive(tankThumbInfoBubble, false);
            NGUITools.SetActive(tankThumbInfoLabel, false);
        }
        else
        {
            // hide tank slider
            NGUITools.SetActive(sliderTankParent, false);
            tankLeft.enabled = false;
            tankRight.enabled = false;
        }
    }

    public void SetInitTankCount(int size)
    {
        currentTankCount = size;
        tSlider.value = 1;
        tCountLabel.text = size.ToString();
    }

    /// <summary>
    /// Same mapping as the infantry slider: a maximum of 6 at value 0.5 gives 3 tanks.
    /// </summary>
    void OnTankValueChanged()
    {
        int val = Mathf.RoundToInt(currentTankCount * tSlider.value);
        changedTankCount = val;
        tCountLabel.text = val.ToString();

        UpdatePrice(changedInfantryCount, val);
    }

    public void SetProvinceFrom(string fromString)
    {
        from.text = fromString;
    }

    public void SetProvinceTo(string toString)
    {
        to.text = toString;
    }

    public void SetPremiumFactor(float factor)
    {
        premiumFactor = factor;
    }

    void OnCloseClick()
    {
        NGUITools.Destroy(gameObject);
    }


    /// <summary>
    /// Normal attack: broadcasts the selected counts with the forced-march flag false, then closes
    /// the dialog.
    /// </summary>
    void OnAttack()
    {
        Messenger<int, int, bool>.Broadcast("OnArmyAttack", changedInfantryCount, changedTankCount, false);
        NGUITools.Destroy(gameObject);
    }

    /// <summary>
    /// Forced march asks for confirmation first. The dialog's confirm message, OnOKForcedMarch, is
    /// picked up by the listener registered in OnEnable.
    /// </summary>
    void OnAttackSpeedUp()
    {
        string msgstring = Localization.Instance.Get("Your troops demand additional Golddollar, if you send them on a forced march. However, they will reach their destination much quicker.");
        InfoDialogViewController.Instance.ShowInfoWindow(msgstring, true, true, "OnOKForcedMarch", string.Empty);
    }

    /// <summary>
    /// The map input message goes out however the dialog is closed. DONT_REQUIRE_LISTENER lets it
    /// be sent with nobody subscribed.
    /// </summary>
    void OnDestroy()
    {
        Messenger.Broadcast("OnFreeMapInput", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// Each listener is removed in OnDisable with the same delegate, so a disabled or destroyed
    /// dialog stops reacting to these messages.
    /// </summary>
    void OnEnable()
    {
        Messenger<GameState, GameStateType>.AddListener("OnStateChanged", OnStateChanged);
        Messenger.AddListener("OnOKForcedMarch", OnOKForcedMarch);
        Messenger.AddListener("OpenStoreOnAttackView", OpenStoreOnAttackView);
        Messenger.AddListener("OnInfRight", OnInfRight);
        Messenger.AddListener("OnInfLeft", OnInfLeft);
        Messenger.AddListener("OnTankRight", OnTankRight);
        Messenger.AddListener("OnTankLeft", OnTankLeft);
    }

    void OnDisable()
    {
        Messenger<GameState, GameStateType>.RemoveListener("OnStateChanged", OnStateChanged);
        Messenger.RemoveListener("OpenStoreOnAttackView", OpenStoreOnAttackView);
        Messenger.RemoveListener("OnOKForcedMarch", OnOKForcedMarch);
        Messenger.RemoveListener("OnInfRight", OnInfRight);
        Messenger.RemoveListener("OnInfLeft", OnInfLeft);
        Messenger.RemoveListener("OnTankRight", OnTankRight);
        Messenger.RemoveListener("OnTankLeft", OnTankLeft);
    }

    /// <summary>
    /// Steps the infantry selection up by one. It reads the current count back from the label, and
    /// if that is below the maximum it sets the slider to (count+1)/max, so 3 of 10 becomes 0.4.
    /// The label and price then follow from OnInfantryValueChanged. The label must hold a plain
    /// integer for Convert.ToInt32.
    /// </summary>
    void OnInfRight()
    {
        int count = System.Convert.ToInt32(iCountLabel.text);
        int max = currentInfantryCount;
        if (count < max)
        {
            count = count + 1;
            float fcount = (float)count;
            float fmax = (float)max;
            iSlider.value = fcount / fmax;
        }
    }

    /// <summary>
    /// Steps down by one and stops at 0. With a maximum of 10 and a label of 4, the slider moves to
    /// 0.3, which rounds back to 3.
    /// </summary>
    void OnInfLeft()
    {
        int count = System.Convert.ToInt32(iCountLabel.text);
        int max = currentInfantryCount;
        if (count > 0)
        {
            count = count - 1;
            float fcount = (float)count;
            float fmax = (float)max;
            iSlider.value = fcount / fmax;
        }
    }

    /// <summary>
    /// Tank step up, capped at currentTankCount, as with infantry.
    /// </summary>
    void OnTankRight()
    {
        int count = System.Convert.ToInt32(tCountLabel.text);
        int max = currentTankCount;
        if (count < max)
        {
            count = count + 1;
            float fcount = (float)count;
            float fmax = (float)max;
            tSlider.value = fcount / fmax;
        }
    }

    /// <summary>
    /// Tank step down, floored at 0, as with infantry.
    /// </summary>
    void OnTankLeft()
    {
        int count = System.Convert.ToInt32(tCountLabel.text);
        int max = currentTankCount;
        if (count > 0)
        {
            count = count - 1;
            float fcount = (float)count;
            float fmax = (float)max;
            tSlider.value = fcount / fmax;
        }
    }


    /// <summary>
    /// Keeps the latest broadcast game state so prices use the current premium offers.
    /// </summary>
    private void OnStateChanged(GameState state, GameStateType type)
    {
        gameState = state;
    }

    /// <summary>
    /// Must be called before any slider change, since UpdatePrice and OnOKForcedMarch read
    /// gameState.premiumState.
    /// </summary>
    public void SetGameState(GameState gameStateFromMap)
    {
        this.gameState = gameStateFromMap;
    }

    /// <summary>
    /// Prices the forced march as the premium offer's price rounded up to a whole number, times the
    /// total units. An offer price of 2.3 with 4 infantry and 1 tank gives 3 × 5 = 15. With no
    /// offer under key 279 the unit price is 100, giving 500.
    /// </summary>
    void UpdatePrice(int infantries, int tanks)
    {
        int count = infantries + tanks;

        int premiumOfferID = 279;
        PremiumOffer premiumOffer = null;
        if (gameState.premiumState.offers.ContainsKey(premiumOfferID))
        {
            premiumOffer = gameState.premiumState.offers[premiumOfferID];
        }

        // With no units selected, both the attack and premium buttons are dimmed and their
        // colliders disabled, so neither can be clicked.
        if (count <= 0)
        {
            // No Infantry select - show placeholder
            this.priceLabel.text = "---";
            this.buttonAttack.GetComponent<UISprite>().alpha = 0.5f;
            this.buttonAttack.GetComponent<BoxCollider>().enabled = false;
            this.buttonPremium.GetComponent<UISprite>().alpha = 0.5f;
            this.buttonPremium.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            // infantry select - show price
            int price = (premiumOffer != null ? (int) System.Math.Ceiling(premiumOffer.price) : 100) * count;
            this.priceLabel.text = price.ToString();
            this.buttonAttack.GetComponent<UISprite>().alpha = 1.0f;
            this.buttonAttack.GetComponent<BoxCollider>().enabled = true;
            this.buttonPremium.GetComponent<UISprite>().alpha = 1.0f;
            this.buttonPremium.GetComponent<BoxCollider>().enabled = true;
        }

    }


    /// <summary>
    /// Runs when the forced-march confirmation is accepted. It recomputes the price from the
    /// changed counts the same way UpdatePrice does. If the user's goldmarks cover the price, it
    /// broadcasts the attack with the forced flag true and closes. Otherwise it shows a shop prompt
    /// whose confirm message is OpenStoreOnAttackView.
    /// </summary>
    void OnOKForcedMarch()
    {
        int infantries = (int)(currentInfantryCount * iSlider.value);
        int tanks = (int)(currentTankCount * iSlider.value);
        int count = changedInfantryCount + changedTankCount;

        int premiumOfferID = 279;
        PremiumOffer premiumOffer = null;
        if (gameState.premiumState.offers.ContainsKey(premiumOfferID))
        {
            premiumOffer = gameState.premiumState.offers[premiumOfferID];
        }
        int price = (premiumOffer != null ? (int)System.Math.Ceiling(premiumOffer.price) : 100) * count;

        if (UserManager.Instance.goldmarks >= price)
        {
            Messenger<int, int, bool>.Broadcast("OnArmyAttack", this.changedInfantryCount, this.changedTankCount, true);
            NGUITools.Destroy(gameObject);
        }
        else
        {
            string msg = Localization.Instance.Get("You don't have enough Golddollar. Please visit the shop, to buy more Golddollar.");
            InfoDialogViewController.Instance.ShowInfoWindow(msg, true, true, "OpenStoreOnAttackView", string.Empty);
        }
    }

    /// <summary>
    /// Puts the map view controller, pointed at the game UI menu, on the menu stack before pushing
    /// the shop view, then closes this dialog.
    /// </summary>
    void OpenStoreOnAttackView()
    {
        EmptyViewController mapViewController = GameObject.FindGameObjectWithTag("MapViewController").GetComponent<EmptyViewController>();
        mapViewController.viewObject = ApplicationController.Instance.gameUIMenu;
        MenuView.Instance.menuStack.Push(mapViewController);
        ApplicationController.Instance.PushView(ShopViewController.Instance);
        OnCloseClick();
    }

}
