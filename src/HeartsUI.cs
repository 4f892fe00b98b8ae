using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hearts display that Health drives: one image per whole heart.
/// </summary>
public class HeartsUI : MonoBehaviour
{
    public Image[] hearts;
    public Sprite fullHeart;
    public Sprite halfHeart;
    public Sprite emptyHeart;

    public void SetMaxHearts(int maxHearts)
    {
        for (int i = 0; i < hearts.Length; i++)
        {
            hearts[i].gameObject.SetActive(i < maxHearts);
        }
    }

    public void SetHeartsHalf(int halfHearts)
    {
        for (int i = 0; i < hearts.Length; i++)
        {
            // Heart i covers half-hearts 2i+1 and 2i+2.
            int left = halfHearts - i * 2;
            hearts[i].sprite = left >= 2 ? fullHeart : left == 1 ? halfHeart : emptyHeart;
        }
    }
}
