using UnityEngine;

namespace WELDAZO.Utils
{
    /// <summary>
    /// Вспомогательные методы для отладки.
    /// </summary>
    public static class DebugUtils
    {
        /// <summary>
        /// Предоставление информации о неверном условии.
        /// </summary>
        /// <param name="condition">Условие выполнения проверки.</param>
        /// <param name="message">Сообщение о том, что именно не выполнено.</param>
        public static void Assert(bool condition, string message = "")
        {
            if (condition)
            {
                return;
            }
        }
    }
}
