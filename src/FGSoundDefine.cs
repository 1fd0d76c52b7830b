/// <summary>
/// Names of the game's fixed sounds, as FGSoundManager plays them: BGM_ music, UI_ interface
/// effects, EFFECT_ battle effects.
/// </summary>
public class FGSoundDefine
{
	/// <summary>
	/// FGSoundManager looks up each value in turn among bundle clips by file name, then among names
	/// registered by AddSoundData, and otherwise loads Resources at Sound/ plus the value, so
	/// bgm_title falls back to Sound/bgm_title.
	/// </summary>
	public const string BGM_TITLE = "bgm_title";
	public const string BGM_MAIN = "bgm_main";
	public const string BGM_GACHA = "bgm_gacha";
	public const string BGM_REWORD = "bgm_reword";
	public const string BGM_MISSIONCOMPLETE = "bgm_missioncomplete";
	public const string BGM_BATTLE_CONTINUE = "bgm_battle_continue";

	/// <summary>
	/// The lookups match the string exactly and case by case, so renaming a value here also needs
	/// the clip file or sound-list name renamed.
	/// </summary>
	public const string UI_BUTTONTOUCH = "ui_buttontouch";
	public const string UI_BUILDUP_RESOURCES = "ui_buildup_resources";
	public const string UI_UPGRADE_RESULT = "ui_upgrade_result";
	public const string UI_EVOLUTION_RESULT = "ui_evolution_result";
	public const string UI_MUTATION_RESULT = "ui_mutation_result";
	public const string UI_GACHAR_CRYSTAL = "ui_gachar_crystal";
	public const string UI_GACHAR_RESULT = "ui_gachar_result";
	public const string UI_RESULT_EXP = "ui_result_exp";
	public const string UI_RESULT_RANK = "ui_result_rank";
	public const string UI_LARGECUTIN = "ui_largecutin";
	public const string UI_ULTIMATE_READY = "ui_ultimate_ready";

	public const string EFFECT_SLINGSHOT_READY = "effect_slingshot_ready";
	public const string EFFECT_SLINGSHOT_SHOOTING = "effect_slingshot_shooting";
}
