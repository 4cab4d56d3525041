/*
 * Declares a contract for receiving a forwarded state value.
 */
namespace OpacityWindowWpf
{
    public interface ISwitchable
    {
        /// <summary>
        /// State is untyped, so implementers must check or cast it.
        /// </summary>
        void ForwardedObjectState(object state);
    }
}
