/*
 * Shows a player's name, the level as "Lv " plus level, and a country flag. The country is kept so
 * OnEnable can reapply the flag when the card is shown again. Any country other than USA shows
 * "DE".
 */
using UnityEngine;

public class PlayerCardItem : MonoBehaviour
{
    public SysFontText playerName;
    public SpriteText playerLevel;
    public PackedSprite countrySpr;
    private Country country;

    public void Init(string name, string level, Country cty)
    {
        country = cty;
        playerName.Text = name;
        playerLevel.Text = "Lv " + level;
        Refresh();
    }

    private void OnEnable()
    {
        Refresh();
    }

    private void Refresh()
    {
        if (country == Country.USA)
        {
            countrySpr.PlayAnim("USA");
        }
        else
        {
            countrySpr.PlayAnim("DE");
        }
    }
}
