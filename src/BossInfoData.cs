 /// <summary>
 /// Arena status, boss message kind and guild summon boss state enums, with default numbering from
 /// 0.
 /// </summary>
 public enum ArenaStatusT
 {
     INVAILD,
     OPENNING,
     EXPERIED,
     PREOPEN,
     NEEDPAY
 }

public enum BossBattleMsgType
{
    NormalBossMsg,
    QuestBossMsg
}

 public enum GuildSummonBossStatus
 {
     SLEEPING,
     IN_BATTLE,
     REVIVING
 }
