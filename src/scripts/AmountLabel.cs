/*
 * Holds a current and a maximum amount and writes each into its own Text whenever it is set.
 * Reading returns the stored number without touching the UI. DropLocation is a reference exposed
 * for other components.
 */
using UnityEngine;
using UnityEngine.UI;

public class AmountLabel : MonoBehaviour
{
    public Text CurrentAmountText;
    public Text MaxAmountText;
    public Transform DropLocation;


    private int _currentAmount;

    private int _maxAmount;


    public int CurrentAmount
    {
        set
        {
            _currentAmount = value;
            CurrentAmountText.text = _currentAmount.ToString();
        }
        get { return _currentAmount; }
    }

    public int MaxAmount
    {
        set
        {
            _maxAmount = value;
            MaxAmountText.text = _maxAmount.ToString();
        }
        get { return _maxAmount; }
    }
}
