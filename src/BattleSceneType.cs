/// <summary>
/// Kinds of boss battle scene, numbered from 0 in declaration order.
/// </summary>
public enum BattleSceneType
{
    CommonBossScene = 0,
    LevelBossScene,
    GuildSummonBossScene,
    GuildQuestBossScene
};
