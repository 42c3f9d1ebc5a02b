/*
 * Immutable record of a game action, the object it concerned and a count, all set in the
 * constructor. ToString formats the three values on one line.
 */
namespace WELDAZO.Runner.Model
{
    public class GameEvent
    {
        public GameEvent(GameAction action, string objectName, int count)
        {
            ObjectName = objectName;
            GameAction = action;
            Count = count;
        }

        public int Count { get; private set; }
        public GameAction GameAction { get; private set; }
        public string ObjectName { get; private set; }

        public override string ToString()
        {
            return string.Format("BaseGameAction: '{0}', ObjectName:'{1}', Count:'{2}'", GameAction, ObjectName, Count);
        }
    }
}
