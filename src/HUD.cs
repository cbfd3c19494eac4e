using Collectables;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-run readouts: score, coins, distance, a fading event line and the six letter images (lit
/// when enabled, index = (int)CoinHandler.LetterTypes).
/// </summary>
public class HUD : MonoBehaviour
{
    public TextMeshProUGUI Score;
    public TextMeshProUGUI Coins;
    public TextMeshProUGUI Distance;
    public TextMeshProUGUI Event;
    public Image[] Letters;

    // Bumped by each DisplayEvent so an older message's fade leaves a newer one alone.
    private int _eventId;

    public void Init()
    {
        // Score and distance carry on over a continue; coins restart with GameController's count.
        Coins.text = "0";
        _eventId++;
        Event.enabled = false;
    }

    public void UpdateScore(int score)
    {
        Score.text = score.ToString();
    }

    public void UpdateCoins(int coins)
    {
        Coins.text = coins.ToString();
    }

    public void UpdateDistance(int distance)
    {
        Distance.text = distance.ToString();
    }

    /// <summary>
    /// Shows the line for 2 s, then fades it out over 0.5 s and disables it.
    /// </summary>
    public void DisplayEvent(string msg)
    {
        var id = ++_eventId;
        Event.text = msg;
        setEventAlpha(1f);
        Event.enabled = true;
        DOVirtual.Float(1f, 0f, 0.5f, a => { if (id == _eventId) setEventAlpha(a); }).SetDelay(2f).OnComplete(() =>
        {
            if (id == _eventId) Event.enabled = false;
        });
    }

    public void LetterUnlocked(CoinHandler.LetterTypes type)
    {
        Letters[(int)type].enabled = true;
    }

    /// <summary>
    /// The sixth letter completes the word: the event shows and all six images clear so the word
    /// starts again.
    /// </summary>
    public void AllLetterUnlocked(CoinHandler.LetterTypes type)
    {
        LetterUnlocked(type);
        DisplayEvent("ZOMBIE!");
        foreach (var letter in Letters)
        {
            letter.enabled = false;
        }
    }

    private void setEventAlpha(float alpha)
    {
        var c = Event.color;
        c.a = alpha;
        Event.color = c;
    }
}
