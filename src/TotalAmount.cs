using UnityEngine;
using TMPro;

public class TotalAmount : MonoBehaviour
{
    public TextMeshProUGUI money, cash;
    // Start is called before the first frame update
    void Start()
    {
        if(money != null)
        {
            money.text = GameData.instance.coin.ToString("0");
        }

        if (cash != null)
        {
            cash.text = GameData.instance.cash.ToString("0");
        }
    }
}
