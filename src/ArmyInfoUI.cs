/*
 * Fills a unit info panel when a "MainPanelFocusUnits" message names a unit code. It sets the
 * localized name, attribute icons, value texts, two sets of progress bars and a rank sprite. The
 * listener is added in Awake and removed in OnDestroy, so the panel reacts only while it exists.
 * Each bar value is an attribute divided by a fixed ceiling for that attribute. The ratio is
 * computed once with tech applied and once without, so the two bar sets can be compared.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArmyInfoUI : MonoBehaviour
{
	public Color normalColor = new Color(1, 1, 1, 1);
	/// <summary>
	/// Name colour for units listed in modelCamera.hideUnit; normalColor is used for every other
	/// unit.
	/// </summary>
	public Color specialColor = new Color(0, 196f/255f, 1f/255f, 1);
	public ModelCamera modelCamera;
    public SpriteText armyNameText;
    public UpdateSpriteTextSize updateSize;
    public PackedSprite rankSpr;
    public SpriteText[] txt_attrValue;
    public PackedSprite[] ps_attrIcon;
    /// <summary>
    /// These bars get attributes with tech bonuses, from GetPlayerUnitAttr(..., true);
    /// proBar_noTech gets the same attributes without them.
    /// </summary>
    public UIProgressBar[] proBar_withTech;
    public UIProgressBar[] proBar_noTech;

    static Dictionary<string, int> ft;

    void Awake()
    {
        Messenger<string>.AddListener("MainPanelFocusUnits", OnMainPanelFocusUnits);
    }

    void OnDestroy()
    {
        Messenger<string>.RemoveListener("MainPanelFocusUnits", OnMainPanelFocusUnits);
    }
    //========================================================================
    private void BindUnit(string armyCode)
    {
        // The panel is activated first, so it becomes visible as soon as any unit is focused, even
        // if it was hidden before.
        gameObject.SetActive(true);

        armyNameText.Text = LanguageManager.Inst.GetText(armyCode.ToString());
		if(modelCamera.hideUnit.Contains(armyCode))
		{
			armyNameText.SetColor(specialColor);
		}
		else
		{
			armyNameText.SetColor(normalColor);
		}
        // Runs after the text and colour change, so the size helper works with the new name.
        updateSize.TextChanged();

        // Two snapshots of the same unit: the with-tech one supplies the displayed values and the
        // first bar set, the other supplies the second bar set.
        UnitAttrWrap playerAttr = UnitAttrWrap.GetPlayerUnitAttr(armyCode, true);
        UnitAttrWrap playerAttr_no = UnitAttrWrap.GetPlayerUnitAttr(armyCode, false);

        // The display list decides how many slots are used. Slot i is shown only when i is below
        // its count, so a unit with 4 attributes hides slot 4 and up in all four widget arrays.
        List<string> selfDisplayAttrList = GUIDataManager.Inst.GetUnitDisplayAttrList(armyCode);
        for (int i = 0; i < txt_attrValue.Length; ++i)
        {
            if (i < selfDisplayAttrList.Count)
            {
                txt_attrValue[i].Hide(false);
            }
            else
            {
                txt_attrValue[i].Hide(true);
            }
        }

        for (int i = 0; i < ps_attrIcon.Length; ++i)
        {
            if (i < selfDisplayAttrList.Count)
            {
                ps_attrIcon[i].Hide(false);
            }
            else
            {
                ps_attrIcon[i].Hide(true);
            }
        }

        for (int i = 0; i < proBar_withTech.Length; ++i)
        {
            proBar_withTech[i].gameObject.SetActive( i < selfDisplayAttrList.Count);
        }

        for (int i = 0; i < proBar_noTech.Length; ++i)
        {
            proBar_noTech[i].gameObject.SetActive(i < selfDisplayAttrList.Count);
        }
        // The category picks the ceiling for HP, ATK and ATKRNG, where soldiers or airforce units
        // use a different scale.
        ArmyCategory armyCat = BasicAttrManager.instance.GetUnitCategory(armyCode);
        for (int i = 0; i < selfDisplayAttrList.Count; ++i)
        {
            string attrIconName = GUIDataManager.Inst.GetAttrIconName(selfDisplayAttrList[i]);
            float standardAttr = 0.0f;
            float standardAttr_no = 0.0f;
            // Each case overrides this ceiling; an attribute code with no case leaves both bar
            // values at 0.
            float maxValue = 1000f;
            // The text shows the with-tech value as returned, not the normalized ratio.
            object attrValue = UnitAttrWrap.GetAttrValue(playerAttr, selfDisplayAttrList[i]);

            switch (selfDisplayAttrList[i])
            {
                case "HP":
                    // Example: a soldier with hp 550 gets 550 / 1100 = 0.5; a unit of another
                    // category with hp 550 gets 550 / 3000 ≈ 0.18.
                    if (armyCat == ArmyCategory.SOLDIERS)
                    {
                        maxValue = 1100f;                        
                    }
                    else
                    {
                        maxValue = 3000f;        
                    }
                    standardAttr = playerAttr.hp / maxValue;
                    standardAttr_no = playerAttr_no.hp / maxValue;
                    break;
                case "ATK":
                    if (armyCat == ArmyCategory.AIRFORCE)
                    {
                        maxValue = 2700f;
                    }
                    else
                    {
                        maxValue = 540f;
                    }
                    standardAttr = playerAttr.atk / maxValue;
                    standardAttr_no = playerAttr_no.atk / maxValue;
                    break;
                case "AVD":
                    maxValue = 100f; 
                    standardAttr = playerAttr.avoid / maxValue;
                    standardAttr_no = playerAttr_no.avoid / maxValue;
                    break;
                case "CRI":
                    maxValue = 100f; 
                    standardAttr = playerAttr.crit / maxValue;
                    standardAttr_no = playerAttr_no.crit / maxValue;
                    break;
                case "ARM":
                    maxValue = 245f; 
                    standardAttr = playerAttr.armor/ maxValue;
                    standardAttr_no = playerAttr_no.armor / maxValue;
                    break;
                case "ATKRNG":
                    if (armyCat == ArmyCategory.AIRFORCE)
                    {
                        maxValue = 400f;
                    }
                    else
                    {
                        maxValue = 250f;
                    }
                    standardAttr = playerAttr.atkRange / maxValue;
                    standardAttr_no = playerAttr_no.atkRange / maxValue;
                    break;
                case "WRN":
                    maxValue = 3f;
                    standardAttr = playerAttr.warningTime / maxValue;
                    standardAttr_no = playerAttr_no.warningTime / maxValue;
                    break;
                case "BLDCST":
                    maxValue = 600f;
                    standardAttr = playerAttr.buildCoin / maxValue;
                    standardAttr_no = playerAttr_no.buildCoin / maxValue;
                    break;
                case "MDC":
                    maxValue = 150f;
                    standardAttr = playerAttr.medicRate / maxValue;
                    standardAttr_no = playerAttr_no.medicRate / maxValue;
                    break;
                case "SPD":
                    maxValue = 1000f;
                    standardAttr = playerAttr.moveSpeed / maxValue;
                    standardAttr_no = playerAttr_no.moveSpeed / maxValue;
                    break;
                case "WTCTIM":
                    maxValue = 50f;
                    standardAttr = playerAttr.fogOn / maxValue;
                    standardAttr_no = playerAttr_no.fogOn / maxValue;                    
                    break;
            }
            // The display list can be longer than any widget array, so each write checks its own
            // array's bounds.
            if (i < txt_attrValue.Length)
            {
                txt_attrValue[i].Text = attrValue.ToString();
            }
            if (i < ps_attrIcon.Length)
            {
                ps_attrIcon[i].PlayAnim(attrIconName);
            }            
            if (i < proBar_withTech.Length)
            {
                proBar_withTech[i].Value = standardAttr;
            }            
            if (i < proBar_noTech.Length)
            {
                proBar_noTech[i].Value = standardAttr_no;
            }
        }

        // Levels start at 1 and rank frames at 0, so level 3 plays frame 2. A result outside 0–5,
        // such as from level 0 or 7, falls back to frame 0.
        int rank = Player.GetUnitLevel(armyCode) - 1;

        if (rank < 0 || rank > 5)
        {
            rank = 0;
        }
        rankSpr.PlayAnim(rank);
    }

    public void UpdateCapacityUI(int capacity, bool isFull)
    {

    }




    //=================================================================
    void OnMainPanelFocusUnits(string _unitCode)
    {
        // The unit code from the message goes straight to BindUnit.
        BindUnit(_unitCode);
    }
}
