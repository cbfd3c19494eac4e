using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Round-robin pool of texts: each request shows "+points" at a position and fades it out.
/// </summary>
public class PointsPlotter : MonoBehaviour
{
    public TextMeshProUGUI[] Texts;
    private int _offset;

    private void Awake()
    {
        foreach (var text in Texts)
        {
            text.enabled = false;
        }
    }

    public void RequestPoints(int points, Vector3 pos)
    {
        var text = Texts[_offset];
        _offset = (_offset + 1) % Texts.Length;

        text.text = "+" + points;
        text.transform.position = pos;
        var c = text.color;
        c.a = 1f;
        text.color = c;
        text.enabled = true;
        text.DOFade(0f, 1f).SetDelay(0.5f).OnComplete(() => { text.enabled = false; });
    }
}
