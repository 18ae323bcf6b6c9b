/*
 * Declares two enums, one for app list filters and one for models; each starts at a zero None
 * member and gives every member an explicit value.
 */
namespace zenlavio
{
    public enum AppFilter
    {
        None = 0,
        Essential = 1,
        QuestStore = 2,
        NewestPublish = 3,
        LatestUpdate = 4,
        Downloads = 5,
        Chinese = 6,
        Multiplayer = 7,
        All = 8
    };

    public enum QuestModel
    {
        NONE = 0,
        QUEST = 1,
        QUEST_2 = 2,
        UNKNOWN = 3
    };
}
