/*
 * Turns the saved upgrade levels of the rocket, magnet and gun into their stats and prices, writes
 * the description texts and price labels, and publishes the stats through static fields that other
 * scripts can read. Each update method maps levels 0 to 3 to a tier and treats any other level as
 * maxed, with zero prices. Prices pass through the shared money and cash fields into
 * updatePowerUpCost, which fills the Price and CashPrice labels, or hides them and their buttons
 * once the power-up is maxed. Updating the magnet also rescales the linked radius trigger, which
 * reads the static radius.
 */
using UnityEngine;
using TMPro;

public class PowerUpDesc : MonoBehaviour
{
    public TextMeshProUGUI powerUpR, powerUpM, powerUpG;
    public TextMeshProUGUI upgradeR, upgradeM, upgradeG;
    /// <summary>
    /// These are static so other scripts can read the current stats without a reference; Start
    /// replaces these initial values when it runs the update methods.
    /// </summary>
    public static int durationR = 6, durationM = 7, speedBoost = 400;
    public static int radius = 25;
    public static int ammo = 1;

    public RadiusControls updateR;

    private string gun = "Shoot the obstacle to destroy it and clear your path.\n\n\nAmmo: ";
    private string rocket = "Gives you temporary speed boost and makes you invulnerable to obstacles for a short duration.\n\nDuration: ";
    private string magnet = "Attracts all coins towards you, around a particular radius for a short duration.\n\nDuration: ";

    /// <summary>
    /// Scratch values shared by each update method and updatePowerUpCost; they hold the price of
    /// whichever power-up was updated last.
    /// </summary>
    int money = 1000, cash = 20;

    void Start()
    {
        updateRValues();
        updateMValues();
        updateGValues();
    }

    public void updateRValues()
    {
        // Example: rocket level 2 gives 6 s, +500 speed, and an upgrade costing 10000 money or 50
        // cash.
        if(GameData.instance.rocket == 0)
        {
            durationR = 4;
            speedBoost = 200;
            money = 1000;
            cash = 20;
        }else if (GameData.instance.rocket == 1)
        {
            durationR = 5;
            speedBoost = 400;
            money = 5000;
            cash = 40;
        }
        else if (GameData.instance.rocket == 2)
        {
            durationR = 6;
            speedBoost = 500;
            money = 10000;
            cash = 50;
        }
        else if (GameData.instance.rocket == 3)
        {
            durationR = 7;
            speedBoost = 700;
            money = 15000;
            cash = 60;
        }
        else 
        {
            // Level 4, or any other value, counts as maxed; the zero prices make updatePowerUpCost
            // show MAX.
            durationR = 8;
            speedBoost = 800;
            money = 0;
            cash = 0;
        }

        powerUpR.text = rocket + durationR + "s\nSpeed Boost: +" + speedBoost;
        updatePowerUpCost(powerUpR, money, cash, upgradeR);
    } 

    public void updateMValues()
    {
        if (GameData.instance.magnet == 0)
        {
            durationM = 5;
            radius = 25;
            money = 1000;
            cash = 20;
        }
        else if (GameData.instance.magnet == 1)
        {
            durationM = 6;
            radius = 30;
            money = 5000;
            cash = 40;
        }
        else if (GameData.instance.magnet == 2)
        {
            durationM = 7;
            radius = 35;
            money = 10000;
            cash = 50;
        }
        else if (GameData.instance.magnet == 3)
        {
            durationM = 8;
            radius = 40;
            money = 15000;
            cash = 60;
        }
        else
        {
            durationM = 10;
            radius = 45;
            money = 0;
            cash = 0;
        }

        powerUpM.text = magnet + durationM + "s\nAttract Radius: " + radius;
        updatePowerUpCost(powerUpM, money, cash, upgradeM);
        // This must follow the radius assignment, because updateRadius uses the static radius as
        // the trigger's x scale.
        updateR.updateRadius();
    }

    public void updateGValues()
    {
        if (GameData.instance.gun == 0)
        {
            ammo = 1;
            money = 1000;
            cash = 20;
        }
        else if (GameData.instance.gun == 1)
        {
            ammo = 2;
            money = 5000;
            cash = 40;
        }
        else if (GameData.instance.gun == 2)
        {
            ammo = 3;
            money = 10000;
            cash = 50;
        }
        else if (GameData.instance.gun == 3)
        {
            ammo = 4;
            money = 15000;
            cash = 60;
        }
        else
        {
            ammo = 5;
            money = 0;
            cash = 0;
        }

        powerUpG.text = gun + ammo;
        updatePowerUpCost(powerUpG, money, cash, upgradeG);
    }

    /// <summary>
    /// Matches descendants of parentPrice by GameObject name; GetComponentsInChildren without
    /// arguments skips inactive ones. A price of 0 or less disables the label and writes MAX to the
    /// upgrade text, and nothing here re-enables them.
    /// </summary>
    private void updatePowerUpCost(TextMeshProUGUI parentPrice, int moneyUI, int cashUI, TextMeshProUGUI upgrade)
    {
        //change the amount field
        TextMeshProUGUI[] allGOTypes = parentPrice.GetComponentsInChildren<TextMeshProUGUI>();
        foreach (TextMeshProUGUI child in allGOTypes)
        {
            if (child.gameObject.name=="Price")
            {
                if(moneyUI > 0){
                    child.text = moneyUI.ToString();
                }
                else
                {
                    child.enabled = false;
                    upgrade.text = "MAX";

                }
            }else if(child.gameObject.name == "CashPrice")
            {
                if (cashUI > 0)
                {
                    child.text = cashUI.ToString();
                }
                else
                {
                    child.enabled = false;
                    upgrade.text = "MAX";
                }
            }
        }

        //remove the button
        UnityEngine.UI.Button[] allbutton = parentPrice.GetComponentsInChildren<UnityEngine.UI.Button>();
        // A button is hidden by deactivating its GameObject, which also drops it from later
        // searches here.
        foreach (UnityEngine.UI.Button child in allbutton)
        {

            if (child.gameObject.name == "MoneyUpgrade")
            {
                if (moneyUI <= 0)
                {
                    child.gameObject.SetActive(false);
                }
            }
            else if(child.gameObject.name == "CashUpgrade")
            {
                if (cashUI <= 0)
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
    }
}
