/*
 * One row in the coin-pack list. IAPDialog fills in its price and title and adds the click
 * listener to buyButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPEntry : MonoBehaviour
{

    public Button buyButton;
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Text titleText;

    public void SetPriceText(string price)
    {
        priceText.text = price;
    }

    public void SetTitleText(string title)
    {
        titleText.text = title;
    }

}
