// Stands in for CodeStage Anti-Cheat Toolkit's ObscuredUInt: here a plain uint wrapper that hides nothing,
// with the conversions and the increment the game uses.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredUInt
    {
        private readonly uint _value;

        private ObscuredUInt(uint value)
        {
            _value = value;
        }

        public static implicit operator ObscuredUInt(uint value)
        {
            return new ObscuredUInt(value);
        }

        public static implicit operator uint(ObscuredUInt value)
        {
            return value._value;
        }

        public static ObscuredUInt operator ++(ObscuredUInt input)
        {
            return new ObscuredUInt(input._value + 1);
        }

        public override string ToString()
        {
            return _value.ToString();
        }
    }
}
