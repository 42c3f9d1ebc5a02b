// Stands in for CodeStage Anti-Cheat Toolkit's ObscuredString: here a plain string wrapper that hides
// nothing. It compares by its text, as the game's List<ObscuredString>.Contains(name) needs.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public sealed class ObscuredString
    {
        private readonly string _value;

        private ObscuredString(string value)
        {
            _value = value;
        }

        public static implicit operator ObscuredString(string value)
        {
            return value == null ? null : new ObscuredString(value);
        }

        public override string ToString()
        {
            return _value;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ObscuredString;
            return other != null && other._value == _value;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }
    }
}
