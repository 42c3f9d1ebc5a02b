// Stands in for the Adjust SDK's AdjustEvent: an event token with an optional revenue, written to the
// log by the Adjust stand-in.
namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        private readonly string _eventToken;
        private double? _revenue;
        private string _currency;

        public AdjustEvent(string eventToken)
        {
            _eventToken = eventToken;
        }

        public void setRevenue(double amount, string currency)
        {
            _revenue = amount;
            _currency = currency;
        }

        public override string ToString()
        {
            return _revenue.HasValue ? _eventToken + " revenue " + _revenue.Value + " " + _currency : _eventToken;
        }
    }
}
