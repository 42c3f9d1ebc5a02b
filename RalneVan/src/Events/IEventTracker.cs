using JetBrains.Annotations;
using RalneVan.IAP;

namespace RalneVan.Events
{
    /// <summary>
    ///     Отвечает за отправку событий в аналитику
    /// </summary>
    public interface IEventTracker
    {
        /// <summary>
        ///     Вызывается при старте игры для обработки внутриигровых событий. Вызывать обязательно!
        /// </summary>
        void StartSession([NotNull] Props props);

        /// <summary>
        ///     Вызывать при сворачивании приложения
        /// </summary>
        void PauseSession([CanBeNull] Props props);

        /// <summary>
        ///     Вызывать при возвращении приложения в фокус
        /// </summary>
        void ResumeSession([CanBeNull] Props props);

        /// <summary>
        ///     Отправляет произвольное событие из игры в аналитику
        /// </summary>
        /// <param name="eventName">Имя события</param>
        /// <param name="props">Свойства события</param>
        void TrackCustom([NotNull] string eventName, [CanBeNull] Props props);

        /// <summary>
        ///     Сообщает об успешной покупке игроком внутриигровой валюты или товара за реальные деньги
        /// </summary>
        /// <param name="productId">Уникальный идентификатор товара</param>
        /// <param name="orderId">Уникальный идентификатор заказа</param>
        /// <param name="price">Цена товара</param>
        /// <param name="currency">Валюта истинной цены товара, если price не указан - то должен быть установлен в null</param>
        /// <param name="props">Дополнительные свойства</param>
        void ItemPurchased([NotNull] string productId, [NotNull] string orderId, float price, [CanBeNull] string currency,
            [CanBeNull] Props props);

        /// <summary>
        ///     Сообщает об успешной покупке игроком внутриигровой валюты или товара за реальные деньги
        /// </summary>
        /// <param name="purchase">Данные о покупке</param>
        /// <param name="props">Дополнительные свойства</param>
        void ItemPurchased([NotNull] IPurchase purchase, Props props);
    }
}
