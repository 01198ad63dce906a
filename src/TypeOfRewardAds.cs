/// <summary>
/// What a rewarded video is for. None (the default) is a plain hat or continue reward; QuestN opens
/// the chest of QuestData.Quest.QuestN.
/// </summary>
public enum TypeOfRewardAds
{
	None = 0,
	Quest1,
	Quest2,
	Quest3
}
