using System.Collections.Generic;

namespace RalneVan.Events
{
    /// <summary>
    ///     Свойства события: пары имя-значение, отправляемые вместе с событием в виде JSON
    /// </summary>
    public class Props : Dictionary<string, object>
    {
        /// <summary>
        /// The JSON object of the properties, e.g. {"run_count":3,"reason":"ApplicationStart"}.
        /// </summary>
        public override string ToString()
        {
            return LightJson.ToJson(this);
        }
    }
}
