using System;

namespace WELDAZO.Generic.Config
{
    /// <summary>
    /// Thrown by a config table's typed getters when a cell is missing or does not hold the
    /// expected kind of value.
    /// </summary>
    public class ConfigValidationException : Exception
    {
        public ConfigValidationException(string message) : base(message)
        {
        }
    }
}
