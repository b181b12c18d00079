/// <summary>
/// An object registered in QuestHandler.questObjects, checked once a second.
/// </summary>
public interface IQuestObject
{
    void QuestObjectCheck();
}
