/*
 * Fills one row of the ranking list with a player's data by writing each value into its text
 * field.
 */
using UnityEngine;

public class RankListItem : MonoBehaviour {

    public SpriteText st_id;
    public PackedSprite ps_country;
    public SpriteText st_name;
    public SpriteText st_level;
    public SpriteText st_score;
    public SpriteText st_skill;
    public SpriteText st_perGame;
    public SpriteText st_games;

    /// <summary>
    /// perGame is shown as given, so the caller must format it first. The other numbers use plain
    /// ToString.
    /// </summary>
    public void fillData(int id, Country country, string name, int level, int score, int skill, string perGame, int games)
    {
        st_id.Text          = id.ToString();
        st_name.Text        = name;
        st_level.Text       = level.ToString();
        st_score.Text       = score.ToString();
        st_skill.Text       = skill.ToString();
        st_perGame.Text     = perGame;
        st_games.Text       = games.ToString();
        // The country's enum name is used as the animation name, so the sprite needs an animation
        // with exactly that name for each country.
        ps_country.DoAnim(country.ToString());
    }
}
