/*
 * Shows one leaderboard row. SetUp fills in the position, the country sprite animation, the alias
 * and the score text. Hide blanks the texts, and SetIndex picks one of two background animations
 * by row parity.
 */
using UnityEngine;

public class LeaderboardItem : MonoBehaviour {

    public SpriteText textContent;
    public SysFontText textUserAlias;
    public PackedSprite sprCountry;
    public SpriteText textPosition;
    public PackedSprite bgSpr;

    public void SetUp(int position, string country, string userAlias, int content,bool isMyself = false)
    {
        // The player's own row is tinted red in all three texts. Otherwise, positions 1 to 3 get a
        // yellow-orange position number.
        if (isMyself)
        {
            textContent.SetColor(new Color(1f, 0f, 0f, 1f));
            textUserAlias.FontColor = new Color(1f, 0f, 0f, 1f);
            textPosition.SetColor(new Color(1f, 0f, 0f, 1f));
        }
        else if (position < 4)
        { 
            textPosition.SetColor(new Color(1f, .8f, 0f, 1f));
        }
        textPosition.Text = position.ToString() + ".";
        sprCountry.PlayAnim(country);
        textUserAlias.Text = userAlias;
        textContent.Text = content.ToString();
    }

    public void Hide()
    {
        textPosition.Text = string.Empty;
        sprCountry.PlayAnim(2);
        textUserAlias.Text = string.Empty;
        textContent.Text = string.Empty;
    }

    public void SetIndex(int n)
    {
        // Even indexes play background animation 1 and odd ones play 0, so rows alternate.
        if (n % 2 == 0)
        {
            bgSpr.PlayAnim(1);
        }
        else
        { 
            bgSpr.PlayAnim(0);
        }
    }
}
