using System;

namespace RalneVan
{
    public class BratetorException : Exception
    {
        /// <summary>
        ///     Создает исключение с указанным сообщением
        /// </summary>
        /// <param name="msg">Сообщение об ошибке</param>
        public BratetorException(string msg) : base(msg)
        {
        }

        public override string Message
        {
            // Every message read through this property carries the SDK prefix, so callers must not
            // add it again.
            get { return "[RalneVan] " + base.Message; }
        }
    }
}
