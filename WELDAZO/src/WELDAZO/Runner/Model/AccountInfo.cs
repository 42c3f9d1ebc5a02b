/*
 * Serializable name-and-avatar pair; the empty constructor lets serializers create an instance and
 * then fill its public fields.
 */
using System;

namespace WELDAZO.Runner.Model
{
    [Serializable]
    public class AccountInfo
    {
        public string Name;
        public string Avatar;

        public AccountInfo() { }

        public AccountInfo(string name, string avatar)
        {
            Name = name;
            Avatar = avatar;
        }
    }
}
