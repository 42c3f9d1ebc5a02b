/*
 * Pairs a quest description with an id and an accomplished flag; Reset restores the remaining
 * count to the start count and leaves Accomplished unchanged.
 */
namespace WELDAZO.Runner.Models.Quest
{
    public class Quest  
    {
        public QuestInfo QuestInfo;
        public bool Accomplished;
        public int ID;
        
        public void Reset()
        {
            QuestInfo.Count = QuestInfo.StartCount;
        }
	}
}
