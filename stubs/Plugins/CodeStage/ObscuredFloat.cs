// Stands in for CodeStage Anti-Cheat Toolkit's ObscuredFloat: here a plain float wrapper that hides
// nothing, with the conversions the game uses.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredFloat
    {
        private readonly float _value;

        private ObscuredFloat(float value)
        {
            _value = value;
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value._value;
        }

        public override string ToString()
        {
            return _value.ToString();
        }
    }
}
