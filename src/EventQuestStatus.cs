/// <summary>A consecutive-event quest: not reached yet, reached (its reward can be claimed), claimed.</summary>
public enum EventQuestStatus
{
	Normal = 0,
	Completed = 1,
	Collected = 2
}
