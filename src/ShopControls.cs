/*
 * Runs the shop screen: it switches between the four tabs, buys power-up upgrades and cube skins,
 * and keeps the buy and select buttons in step with saved ownership. upgradeType, set by the two
 * default methods, decides whether an upgrade reads the Price or CashPrice label and spends coin
 * or cash. A purchase changes GameData, refreshes the totals through GoogleServices.updateUI and
 * saves through GoogleServices.saveData; too little currency opens the error panel instead.
 */
using UnityEngine;
using TMPro;

public class ShopControls : MonoBehaviour
{
    public GameObject tabRocket, tabMagnet, tabGun, tabSkin;
    public GameManager gm;
    public TextMeshProUGUI cash, money;

    public GameObject cube01Select, cube01Buy;
    public GameObject cube02Select, cube02Buy;

    /// <summary>
    /// Holds "money" or "cash"; setAmount and upgradePowerUps treat any value other than "money" as
    /// cash.
    /// </summary>
    private string upgradeType;

    private void Start()
    {
        openTabSkin();
        cube01Select.SetActive(false);
        cube02Select.SetActive(false);
        // Each shop visit starts out paying with coins.
        upgradeType = "money";

        // A saved value of 1 means the skin is owned, so the buy button gives way to select.
        if(GameData.instance.cube01 == 1)
        {
            cube01Buy.SetActive(false);
            cube01Select.SetActive(true);
        }

        if (GameData.instance.cube02 == 1)
        {
            cube02Buy.SetActive(false);
            cube02Select.SetActive(true);
        }
    }

    public void openTabRocket()
    {
        tabRocket.SetActive(true);
        tabMagnet.SetActive(false);
        tabGun.SetActive(false);
        tabSkin.SetActive(false);
    }

    public void openTabMagnet()
    {
        tabRocket.SetActive(false);
        tabMagnet.SetActive(true);
        tabGun.SetActive(false);
        tabSkin.SetActive(false);
    }

    public void openTabGun()
    {
        tabRocket.SetActive(false);
        tabMagnet.SetActive(false);
        tabGun.SetActive(true);
        tabSkin.SetActive(false);
    }

    /// <summary>
    /// This is the tab Start opens.
    /// </summary>
    public void openTabSkin()
    {
        tabSkin.SetActive(true);
        tabRocket.SetActive(false);
        tabMagnet.SetActive(false);
        tabGun.SetActive(false);
    }

    public void defaultUpgradeMoney()
    {
        upgradeType = "money";
    }

    public void defaultUpgradeCash()
    {
        upgradeType = "cash";
    }

    public void upgradeRocket()
    {
        upgradePowerUps(tabRocket, "rocket");
    }

    public void upgradeMagnet()
    {
        upgradePowerUps(tabMagnet, "magnet");
    }

    public void upgradeGun()
    {
        upgradePowerUps(tabGun, "gun");
    }

    /// <summary>
    /// Overwrites the balance instead of subtracting, so callers pass the amount that remains.
    /// </summary>
    void setAmount(int val)
    {
        if (upgradeType == "money")
        {
            GameData.instance.coin = val;
        }
        else
        {
            GameData.instance.cash = val;
        }
    }

    void upgradePowerUps(GameObject power, string powerName)
    {
        string price; int amt;

        if (upgradeType == "money") {
            price = "Price";
            amt = GameData.instance.coin;
        }
        else
        {
            price = "CashPrice";
            amt = GameData.instance.cash;
        }

            // The cost is read from the price label's text that PowerUpDesc wrote, so that label
            // must hold a plain integer for int.Parse to succeed.
            TextMeshProUGUI[] allGOTypes = power.GetComponentsInChildren<TextMeshProUGUI>();
        foreach (TextMeshProUGUI child in allGOTypes)
        {
            if (child.gameObject.name == price)
            {
                int val = int.Parse(child.text);
                // Example: 6000 coins against a label of 5000 raises the level by one and leaves
                // 1000. Levels stop at 4; at that level nothing is charged, but the totals are
                // still refreshed and saved.
                if (amt >= val)
                {
                    if (powerName == "rocket" && GameData.instance.rocket < 4)
                    {
                        GameData.instance.rocket++;
                        setAmount(amt - val);
                    }else if (powerName == "magnet" && GameData.instance.magnet < 4)
                    {
                        GameData.instance.magnet++;
                        setAmount(amt - val);
                    }else if (powerName == "gun" && GameData.instance.gun < 4)
                    {
                        GameData.instance.gun++;
                        setAmount(amt-val);
                    }
                    
                    updateTotalAmount();
                    GoogleServices.instance.saveData();
                }
                else
                {
                    gm.OpenError();
                }
            }
        }
    }

    private void updateTotalAmount()
    {
        GoogleServices.instance.updateUI();
    }

    /// <summary>
    /// id 1 costs 5000 coins and id 2 costs 30 cash; any other id does nothing.
    /// </summary>
    public void upgradeSkin(int id)
    {
        if (id == 1)
        {
            if (GameData.instance.coin >= 5000)
            {
                AudioManager.instance.PlayAudio("buy");
                GameData.instance.coin -= 5000;
                GameData.instance.cube01 = 1;
                updateTotalAmount();
                GoogleServices.instance.saveData();
                cube01Buy.SetActive(false);
                cube01Select.SetActive(true);
            }
            else
            {
                gm.OpenError();
            }
        }else if (id == 2)
        {
            if (GameData.instance.cash >= 30)
            {
                AudioManager.instance.PlayAudio("buy");
                GameData.instance.cash -= 30;
                GameData.instance.cube02 = 1;
                updateTotalAmount();
                GoogleServices.instance.saveData();
                cube02Buy.SetActive(false);
                cube02Select.SetActive(true);
            }
            else
            {
                gm.OpenError();
            }
        }
    }
}
