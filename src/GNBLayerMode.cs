/// <summary>
/// The lobby's layers. The names are also read as text from server banners (Enum.Parse), so they
/// must stay as they are. GNB_None is "no layer": the parent of the root tabs.
/// </summary>
public enum GNBLayerMode
{
	GNB_None,

	GNB_Main,
	GNB_Unit,
	GNB_Shop,
	GNB_Gacha,
	GNB_Friend,
	GNB_Menu,

	Achievement,
	AchievementComplete,
	PostBoxList,

	GamePlay_Mode_Select,
	Quest_Act,
	Quest_Special,
	Quest_Senario,
	Quest_Stage,
	Quest_Helper,
	Quest_Team,
	Quest_TeamSelect,

	Multi_SelectTeam,
	Multi_TeamUnitSelect,
	Multi_RoomWaiting,
	Multi_RoomList,

	Unit_Team,
	Unit_UpgradeList,
	Unit_OverLevelList,
	Unit_EvolutionList,
	Unit_MutationList,
	Unit_Collection,
	Unit_UnitBook,
	Unit_TeamEmblem,
	Emblem_Info,
	Unit_MiniNovel,
	Unit_MiniNovelTeam,
	Unit_List,
	Unit_Sell,
	Unit_Select,
	Unit_Upgrade,
	Unit_ListUpgradeMat,
	Unit_OverLevelUpgrade,
	Unit_EvolutionUpgrade,
	Unit_MutationUpgrade,
	Unit_MutationChoice,

	Shop_CrystalBuy,

	Menu_Option,
	Option_Sound,
	Option_Production,
	Option_Game,
	Menu_DataBackup,
	Menu_Backup,
	Menu_Etc,
	Menu_UserInfo,
	UserInfo_Battle_Record,
	UserInfo_Profile,
	UserInfo_Purchase_Info,

	Friend_Invite,
	FackBook_Invite,
	SMS_Invite,
	Email_Invite,
	Friend_Search,
	Friend_List,
	Friend_Request_List,
}
