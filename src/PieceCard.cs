/*
 * Shows a skill's fragment count against the count the rarity specs require at the player's
 * current level for that skill, as text and as a bar scaled to its frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class PieceCard : MonoBehaviour
{
    public Text title;
    public Image icon;
    public Image frameBar;
    public Image progressBar;
    public Text progress;

    public void Init(Skill skill)
    {
        title.text = skill.GetName() + "碎片";
        icon.sprite = skill.Icon;

        var specs = ListConfig<RaritySpecs, RarityIds>.getSpecs(skill.UpgradePrices);
        var lv = GameData.Instance.getSkillLevel(skill.Id);
        var maxLv = skill.Levels;
        var currPieceCount = GameData.Instance.getTokenCount(skill.Id);

        var requiredTokenCount = specs.getRequiredTokensAtLevel(lv);

        // The bar width is the frame width times the clamped ratio, so 12 of 30 fills 40 percent
        // and 45 of 30 stays full.
        progressBar.rectTransform.sizeDelta = new Vector2(
            frameBar.rectTransform.sizeDelta.x * Mathf.Clamp01(currPieceCount / (float) requiredTokenCount),
            progressBar.rectTransform.sizeDelta.y);
        progress.text = currPieceCount + " / " + requiredTokenCount;
    }
}
