// The online part of the scene: the forced-upgrade prompt's texts, the leaderboard screen's rows and
// prize-tier line, the cloud save conflict popup, and the inbox screen (reached from the garage) with its
// message list and native ad. (The server client, its managers and the inbox manager are on the persistent
// objects.)
using UnityEngine;
using UnityEngine.UI;

public partial class Scene
{
	partial void AddOnline()
	{
		var upgrade = m_loader.Add<FRForcedUpgradeHandler>("ForceUpgradeHandler");
		SceneLoader.Set(upgrade, "m_title", "ID_FORCE_UPGRADE_TITLE");
		SceneLoader.Set(upgrade, "m_body", "ID_FORCE_UPGRADE_BODY");
		SceneLoader.Set(upgrade, "m_button", "ID_FORCE_UPGRADE_BUTTON");

		// A row for each score: its rank, name, distance and prize tier's icon (blank art).
		var rows = m_loader.Add("Rows", UI.LeaderBoardScreen.transform);
		var row = m_loader.Add<UILeaderBoardEntry>("Row", rows.transform);
		m_loader.Inactive(row.gameObject);
		Parts(row, row.transform, "RankLabel", "NameLabel", "DistanceLabel");
		row.RankIcon = m_loader.Add("RankIcon", row.transform, typeof(Image), typeof(UIRankIcon)).GetComponent<UIRankIcon>();
		var icons = SceneLoader.Prefab("RankIcons", typeof(RankIcons)).GetComponent<RankIcons>();
		for (int tier = 1; tier <= 4; tier++) icons.Sprites.Add(Resources.Load<Sprite>("UI/Tier" + tier));
		row.RankIcon.RankIconsPrefab = icons.gameObject;
		SceneLoader.Set(UI.LeaderBoardScreen, "m_rowTemplate", row);
		var prizeTier = m_loader.Add<UILocaliseNextPrizeTier>("NextPrizeTier", UI.LeaderBoardScreen.transform);
		Parts(prizeTier, prizeTier.transform, "PreIconText", "PostIconText");
		prizeTier.TopLeaderboardKey = "ID_LB_TOP_TIER";
		prizeTier.SoCloseKey = "ID_LB_SO_CLOSE";
		prizeTier.NextPrizeTierKey = "ID_LB_NEXT_TIER";
		prizeTier.NotOnLeaderboardKey = "ID_LB_NOT_ON_LEADERBOARD";
		prizeTier.OfflineLeaderboardKey = "ID_LB_OFFLINE";
		prizeTier.IconKeyword = "{c}";

		// The conflict popup: the device's, the server's and the cloud's saves, and the one chosen.
		var conflict = Popup<UICloudConflictPopup>();
		conflict.ConfirmationButton = Buttons(conflict)["_OnButtonClick_ConfirmedChoice"].gameObject;
		Parts(conflict, conflict.transform, "ConflictObj", "ConfirmationObj");
		foreach (var panel in new[] { "LocalInfo", "PCubedInfo", "CloudInfo", "ConfirmationInfo" })
			typeof(UICloudConflictPopup).GetField(panel).SetValue(conflict, WithTexts<UIConflictedCloudSave>(conflict, "SourceLabel", "SaveTimeLabel").gameObject);

		// The inbox: its messages (a row each, copied from the template) and the native ad.
		var inbox = Screen<InboxScreen>("InboxScreen", typeof(UINativeAdPopulator));
		Buttons(inbox);
		SceneLoader.Set(UI, "m_inboxScreen", inbox);
		var ad = inbox.GetComponent<UINativeAdPopulator>();
		ad.AdParent = m_loader.Add("NativeAd", inbox.transform);
		ad.AdText = m_loader.Add<Text>("AdText", ad.AdParent.transform);
		var messages = m_loader.Add<ButtonGroupReselector>("Messages", inbox.transform);
		messages.ButtonGroupParent = messages.transform;
		inbox.MessageTemplate = m_loader.Add<UIInboxMessage>("Message", messages.transform);
		m_loader.Inactive(inbox.MessageTemplate.gameObject);
		Buttons(inbox.MessageTemplate);
	}
}
