/*
 * Run states, and the answer LogWriter.UpdateMessage gives: Cancelled once a cancel is requested.
 */
namespace RvBatchTransmit.DataModels
{
    public enum TransmitState { Normal, Processing }

    public enum PromptResult { Ok, Cancelled }
}
