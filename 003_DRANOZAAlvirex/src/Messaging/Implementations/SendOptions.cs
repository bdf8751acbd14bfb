/*
 * Carries per-message send settings, which consist of a single SendAlgorithm value.
 */
namespace DRANOZA.Alvirex.Messaging.Implementations
{
    public class SendOptions
    {
        SendAlgorithm _sendAlgoritm;
        public SendAlgorithm SendAlgoritm
        {
            get { return _sendAlgoritm; }
            set { _sendAlgoritm = value; }
        }
    }
}
