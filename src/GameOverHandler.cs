using Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game-over panel on its own canvas: this round's coins and the cost to continue, which only
/// saved coins can pay.
/// </summary>
public class GameOverHandler : MonoBehaviour
{
    public TextMeshProUGUI CoinsText;
    public TextMeshProUGUI CostText;
    public Button ContinueButton;
    public ContinueCostCalculator CostCalculator;

    private Canvas _canvas;
    private int _cost;

    private void Awake()
    {
        _canvas = GetComponent<Canvas>();

        // Hidden until Init.
        _canvas.enabled = false;
    }

    public void Init()
    {
        CoinsText.text = GameController.Instance.CoinsThisRound.ToString();
        _cost = CostCalculator.GetCost(DataManager.Data.ContinueAttempts);
        CostText.text = _cost.ToString();
        ContinueButton.interactable = DataManager.Data.TotalCoins >= _cost;
        _canvas.enabled = true;
    }

    public void OnContinuePressed()
    {
        if (!SoftPurchaseHandler.Instance.SpendCoins(_cost)) return;
        _canvas.enabled = false;
        GameController.Instance.ContinueGame();
    }

    public void OnQuitPressed()
    {
        _canvas.enabled = false;
        GameController.Instance.Quit();
    }
}
