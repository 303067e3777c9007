using Xamarin.Forms;

namespace BradaRio.Services
{
    // What the sync tells the pages, sent through MessagingCenter under the message's type name.
    public class MessagingHub
    {
        /// <summary>
        /// This single shared instance is the sender that MessagingCenter subscribers see.
        /// </summary>
        public static MessagingHub Current { get; } = new MessagingHub();

        /// <summary>
        /// The key is the static type T, not the runtime type of the message.
        /// </summary>
        public void SendMessage<T>(T message) => MessagingCenter.Send(this, typeof(T).Name, message);
    }
}
