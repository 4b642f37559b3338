/*
 * Carries indicator view data over the TinyMessenger bus with a null Sender.
 */
using Core.Model;
using TinyMessenger;

namespace Core.Model.Messages
{
    public class IndicatorViewModelDataMessage : ITinyMessage
    {
        #region Constructors

        /// <summary>
        /// Without an argument, sends data built from a fresh default snapshot by
        /// IndicatorViewModelData's parameterless constructor.
        /// </summary>
        public IndicatorViewModelDataMessage()
        {
            IndicatorViewModelData = new IndicatorViewModelData();
            Sender = null;
        }

        public IndicatorViewModelDataMessage(IIndicatorViewModelData indicatorViewModelData)
        {
            IndicatorViewModelData = indicatorViewModelData;
            Sender = null;
        }

        #endregion

        #region Properties

        public object Sender { get; }

        public IIndicatorViewModelData IndicatorViewModelData { get; }

        #endregion
    }
}
