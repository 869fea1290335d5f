using System;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Services
{
    /// <summary>
    /// Синглтон для localMessanger
    /// Она нужна в общих целях
    /// Для взаимодействия по сигналам внутри проекта
    /// </summary>
    public class MessagingService
    {
        /// <summary>
        /// Lazy gives a single instance, created on first access in a thread-safe way.
        /// </summary>
        private static readonly Lazy<MessagingService> LazyInstance = new Lazy<MessagingService>(() => new MessagingService());

        public static MessagingService Instance
        {
            get { return LazyInstance.Value; }
        }

        /// <summary>
        /// Подписка на глобальное сообщение
        /// </summary>
        /// <param name="message"> Название сообщения. </param>
        /// <param name="callback"> Метод обратного вызова. </param>
        public void Subscribe(string message, Action<MessagingService> callback)
        {
            // Every subscription uses the same Instance as subscriber, so callbacks are keyed only
            // by message name and argument type, not by who subscribed.
            MessagingCenter.Subscribe(Instance, message, callback);
        }

        /// <summary>
        /// Подписка на глобальное сообщение
        /// </summary>
        /// <param name="message"> Название сообщения. </param>
        /// <param name="callback"> Метод обратного вызова. </param>
        public void Subscribe<TArgs>(string message, Action<MessagingService, TArgs> callback)
        {
            MessagingCenter.Subscribe(Instance, message, callback);
        }

        /// <summary>
        /// Отправка сообщения
        /// </summary>
        /// <param name="message"> Название сообщения. </param>
        public void SendMessage(string message)
        {
            MessagingCenter.Send(Instance, message);
        }

        /// <summary>
        /// Отправка сообщения с аргументом
        /// </summary>
        /// <param name="message"> Название сообщения. </param>
        /// <typeparam name="TArgs"> Тип аргумента. </typeparam>
        public void SendMessage<TArgs>(string message, TArgs args)
        {
            // Only subscribers registered with the same TArgs type receive this message.
            MessagingCenter.Send(Instance, message, args);
        }

        /// <summary>
        /// Отписка от события
        /// </summary>
        /// <param name="message"> Название сообщения. </param>
        public void Unsubscribe(string message)
        {
            // Since all subscriptions share one subscriber, this removes every argument-less
            // callback for the message across the app.
            MessagingCenter.Unsubscribe<MessagingService>(Instance, message);
        }

        /// <summary>
        /// Отписка от события
        /// </summary>
        /// <param name="message"> Название сообщения. </param>
        /// <typeparam name="TArgs"> Тип аргумента. </typeparam>
        public void Unsubscribe<TArgs>(string message)
        {
            // TArgs must match the type used in Subscribe, or nothing is removed. This also
            // removes all callbacks for that message and type.
            MessagingCenter.Unsubscribe<MessagingService, TArgs>(Instance, message);
        }
    }
}
