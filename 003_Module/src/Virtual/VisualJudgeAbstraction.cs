/*
 * Message handler that accepts page messages and stop events but does nothing with either.
 */
using BRIREREL;

namespace Virtual
{
    public class VisualJudgeAbstraction : VirtualMessageAbstraction
    {
        public override void Stop(params object[] args)
        {
        }

        public override void OnReceivedMessage(VirtualWebMessage msg)
        {
        }
    }
}
