// The main menu's battle pass challenges as the editor laid them out: the challenges button with its badge, the challenges panel
// (a row a challenge with its reward buttons, the current challenge, the premium pass's buy button) and its reward claim panel.
using UnityEngine;
using UnityEngine.UI;

public static class ChallengesScene
{
    public static void Build()
    {
        // The panel, hidden until its button opens it; the button hides itself while the battle pass is off.
        var panel = GameScenes.Add("ChallengesPanel", "MenuPanel", "ChallengesPanelHandler").GetComponent<ChallengesPanelHandler>();
        panel.gameObject.SetActive(false);
        var button = GameScenes.Add("ChallengesButton", "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs", "DisableIfBattlePassManagerIsDisabled");
        button.GetComponent<Button>().onClick.AddListener(() => MenuPanelsManager.inst.ChangeActivePanel(panel.GetComponent<MenuPanel>()));
        // The button's badge counts the rewards ready to claim.
        panel.ChallengesNotificationHandlerRef.transform.SetParent(button.transform, false);
        panel.ChallengesNotificationHandlerRef.gameObject.SetActive(true);

        // The rows sit in the scroll view's content; its scroll handler brings the current challenge's row into view.
        panel.ScrollRectRef.content = panel.ContentRef.GetComponent<RectTransform>();
        MissionScene.Set(panel, "ScrollToObjectHandlerRef", panel.ScrollRectRef.gameObject.AddComponent<ScrollToObjectHandler>());

        // The row prefab (held out of the scene): its reward buttons claim the row's free and premium rewards.
        var prefabs = new GameObject("ChallengePrefabs");
        prefabs.SetActive(false);
        ChallengeContainerHandler row = panel.ChallengeContainerPrefab;
        row.transform.SetParent(prefabs.transform, false);
        row.gameObject.SetActive(true);
        row.RewardStandardButton.AddComponent<Button>().onClick.AddPersistentListener(row, nameof(row.ClaimStandardReward));
        row.RewardVipButton.AddComponent<Button>().onClick.AddPersistentListener(row, nameof(row.ClaimVipReward));

        // The premium pass's buy button opens the shop's premium pass popup.
        panel.BuyBattlePassPopupHandlerRef = Object.FindObjectOfType<BuyBattlePassPopupHandler>(true);
        panel.BuyButton.AddComponent<Button>().onClick.AddListener(panel.ShowBattlePassPopup);

        // The claim panel shows the reward (its 3D skill preview, coin and gem piles); continue gives it.
        ChallengeRewardClaimPanelHandler claim = panel.ChallengeRewardClaimPanelHandlerRef;
        claim.Skills3DPrefab.AddComponent<Skills3DPreview>();
        claim.SoftCurrency3dObjects = new[] { GameScenes.Add("Coins3D") };
        claim.SoftCurrencyLevels = new[] { 0 };
        claim.HardCurrency3dObjects = new[] { GameScenes.Add("Gems3D") };
        claim.HardCurrencyLevels = new[] { 0 };
        claim.ContinueButton.AddComponent<Button>().onClick.AddListener(claim.GiveRewardToPlayer);
    }
}
