/// <summary>
/// Holds audio resource paths as string constants, each under one of the four roots AMB/, MUS/,
/// SFX/ and UI/ followed by a folder path. Being const, each value is copied into the code that
/// uses it at compile time.
/// </summary>
public class SoundName
{
	/// <summary>
	/// The full paths below repeat their root as literal text, so changing a root constant alone
	/// does not change them.
	/// </summary>
	public const string AMB_ROOT = "AMB/";

	public const string MUS_ROOT = "MUS/";

	public const string SFX_ROOT = "SFX/";

	public const string UI_ROOT = "UI/";

	/// <summary>
	/// Nested by folder, with home and quest entries under AMB/Home and AMB/Quest.
	/// </summary>
	public const string AMB_ArenaCrowd = "AMB/ArenaCrowd";

	public const string AMB_Home_Dwarf = "AMB/Home/Dwarf";

	public const string AMB_Home_Elf = "AMB/Home/Elf";

	public const string AMB_Home_Human = "AMB/Home/Human";

	public const string AMB_Quest_DarkForest = "AMB/Quest/DarkForest";

	public const string AMB_Quest_Forest = "AMB/Quest/Forest";

	public const string AMB_Quest_Plains = "AMB/Quest/Plains";

	public const string AMB_Quest_Riverside = "AMB/Quest/Riverside";

	/// <summary>
	/// Home tracks share their names (Dwarf, Elf, Human) with the AMB/Home entries; the rest are
	/// grouped under Guild, Quest and Battle folders or sit directly under the root.
	/// </summary>
	public const string MUS_FTE = "MUS/FTE";

	public const string MUS_Guild_BossBattle = "MUS/Guild/BossBattle";

	public const string MUS_Home_Dwarf = "MUS/Home/Dwarf";

	public const string MUS_Home_Elf = "MUS/Home/Elf";

	public const string MUS_Home_Human = "MUS/Home/Human";

	public const string MUS_Loading = "MUS/Loading";

	public const string MUS_Quest_Bruinen = "MUS/Quest/Bruinen";

	public const string MUS_Quest_Cave = "MUS/Quest/Cave";

	public const string MUS_Quest_Cemetery = "MUS/Quest/Cemetery";

	public const string MUS_Quest_DarkForest = "MUS/Quest/DarkForest";

	public const string MUS_Quest_Harbor = "MUS/Quest/Harbor";

	public const string MUS_Quest_Plains = "MUS/Quest/Plains";

	public const string MUS_Quest_RiverBank = "MUS/Quest/RiverBank";

	public const string MUS_Quest_StoneWay = "MUS/Quest/StoneWay";

	public const string MUS_Quest_Throat = "MUS/Quest/Throat";

	public const string MUS_Quest_Tree = "MUS/Quest/Tree";

	public const string MUS_Quest_Trollshaw = "MUS/Quest/Trollshaw";

	public const string MUS_Quest_Woods = "MUS/Quest/Woods";

	public const string MUS_Battle_Idle = "MUS/Battle/Idle";

	public const string MUS_Battle_Main = "MUS/Battle/Main";

	public const string MUS_Battle_Victory = "MUS/Battle/Victory";

	public const string MUS_Battle_Defeat = "MUS/Battle/Defeat";

	public const string MUS_CityEvent = "MUS/CityEvent";

	public const string MUS_RaidBoss = "MUS/RaidBoss";

	/// <summary>
	/// Grouped under Battle, Boss, Piece, Quest, Summon and Minigame folders; the Quest Appear and
	/// Collect entries come in pairs for the same six kinds.
	/// </summary>
	public const string SFX_FTE_Scroll = "SFX/FTE/Scroll";

	public const string SFX_Battle_Attack = "SFX/Battle/Attack";

	public const string SFX_Battle_Buff = "SFX/Battle/Buff";

	public const string SFX_Battle_Death = "SFX/Battle/Death";

	public const string SFX_Battle_DeBuff = "SFX/Battle/DeBuff";

	public const string SFX_Battle_Defeat = "SFX/Battle/Defeat";

	public const string SFX_Battle_Heal = "SFX/Battle/Heal";

	public const string SFX_Battle_Victory = "SFX/Battle/Victory";

	public const string SFX_Battle_Piece_FlyIn = "SFX/Battle/Piece/FlyIn";

	public const string SFX_Battle_StoneDrop = "SFX/Battle/StoneDrop";

	public const string SFX_Battle_TeamCombo = "SFX/Battle/TeamCombo";

	public const string SFX_Battle_VS_Icon = "SFX/Battle/VS/Icon";

	public const string SFX_Battle_SkillDesc_Show = "SFX/Battle/SkillDesc/Show";

	public const string SFX_Boss_Attack = "SFX/Boss/Attack";

	public const string SFX_Boss_Death = "SFX/Boss/Death";

	public const string SFX_Boss_EyeFlaming = "SFX/Boss/EyeFlaming";

	public const string SFX_Boss_FlyIn = "SFX/Boss/FlyIn";

	public const string SFX_LevelUp = "SFX/LevelUp";

	public const string SFX_LoginBonus = "SFX/LoginBonus";

	public const string SFX_Piece_AbilityButton = "SFX/Piece/AbilityButton";

	public const string SFX_Piece_Evolve = "SFX/Piece/Evolve";

	public const string SFX_Piece_Sell = "SFX/Piece/Sell";

	public const string SFX_Piece_Enhance = "SFX/Piece/Enhance";

	public const string SFX_Quest_Appear_Charms = "SFX/Quest/Appear/Charms";

	public const string SFX_Quest_Appear_Experience = "SFX/Quest/Appear/Experience";

	public const string SFX_Quest_Appear_Gold = "SFX/Quest/Appear/Gold";

	public const string SFX_Quest_Appear_Mana = "SFX/Quest/Appear/Mana";

	public const string SFX_Quest_Appear_Scroll = "SFX/Quest/Appear/Scroll";

	public const string SFX_Quest_Appear_Stamina = "SFX/Quest/Appear/Stamina";

	public const string SFX_Quest_BossAppear = "SFX/Quest/BossAppear";

	public const string SFX_Quest_Collect_Charms = "SFX/Quest/Collect/Charms";

	public const string SFX_Quest_Collect_Experience = "SFX/Quest/Collect/Experience";

	public const string SFX_Quest_Collect_Gold = "SFX/Quest/Collect/Gold";

	public const string SFX_Quest_Collect_Mana = "SFX/Quest/Collect/Mana";

	public const string SFX_Quest_Collect_Scroll = "SFX/Quest/Collect/Scroll";

	public const string SFX_Quest_Collect_Stamina = "SFX/Quest/Collect/Stamina";

	public const string SFX_Quest_Explore = "SFX/Quest/Explore";

	public const string SFX_Quest_Piece = "SFX/Quest/Piece";

	public const string SFX_Summon_Reveal = "SFX/Summon/Reveal";

	public const string SFX_Minigame_Chest_Move = "SFX/Minigame/Chest/Move";

	public const string SFX_Minigame_Chest_Open = "SFX/Minigame/Chest/Open";

	/// <summary>
	/// Inventory entries come in Select and Use pairs per item kind.
	/// </summary>
	public const string UI_Inventory_Button = "UI/Inventory/Button";

	public const string UI_Inventory_GoldPack_Select = "UI/Inventory/GoldPack/Select";

	public const string UI_Inventory_GoldPack_Use = "UI/Inventory/GoldPack/Use";

	public const string UI_Inventory_Mana_Select = "UI/Inventory/Mana/Select";

	public const string UI_Inventory_Mana_Use = "UI/Inventory/Mana/Use";

	public const string UI_Inventory_Potion_Select = "UI/Inventory/Potion/Select";

	public const string UI_Inventory_Potion_Use = "UI/Inventory/Potion/Use";

	public const string UI_Inventory_SummonStone_Select = "UI/Inventory/SummonStone/Select";

	public const string UI_Inventory_SummonStone_Use = "UI/Inventory/SummonStone/Use";

	public const string UI_Inventory_Other_Select = "UI/Inventory/Other/Select";

	public const string UI_Inventory_Other_Use = "UI/Inventory/Other/Use";

	public const string UI_Inventory_Chest_Select = "UI/Inventory/Chest/Select";

	public const string UI_Inventory_Chest_Use = "UI/Inventory/Chest/Use";

	public const string UI_Inventory_Backpack = "UI/Inventory/Backpack";

	public const string UI_Achievements_Claim = "UI/Achievements/Claim";

	public const string UI_Battle_Button = "UI/Battle/Button";

	public const string UI_Button_Tap = "UI/Button/Tap";

	public const string UI_BuyGem = "UI/BuyGem";

	public const string UI_Quest_Map_Locked = "UI/Quest/Map/Locked";

	public const string UI_ScrollOpen = "UI/ScrollOpen";

	public const string UI_Sidebar_Tap = "UI/Sidebar/Tap";

	public const string UI_Piece_PickUp = "UI/Piece/PickUp";

	public const string UI_Piece_Place = "UI/Piece/Place";

	public const string UI_Error = "UI/Error";

	public const string UI_Enhance_Button = "UI/Enhance/Button";

	public const string UI_Evolve_Button = "UI/Evolve/Button";

	public const string UI_Summon_Button = "UI/Summon/Button";
}
