/*
 * Carries one payload typed as T in Data; Notifier wraps each published value in one.
 */
namespace TELVILIO.ServiceCommon.Notifications
{
    public class Message<T>
    {
        public T Data { get; set; }
    }
}
