using Client.Model.Calibration;
using System.Collections.Generic;

namespace Client.ViewModel.Calibration
{
    /// <summary>
    ///     Allows the retrieval of roll <see cref="AngleStatus"/> image names.
    /// </summary>
    public class RollAngleImages : IRollAngleImages
    {
        private const string ROLL_INVALID_IMAGE_NAME = "RollInvalid";

        private IDictionary<AngleStatus, string> m_angleImages;

        /// <summary>
        ///     Initializes a new instance of the <see cref="RollAngleImages"/> class.
        /// </summary>
        public RollAngleImages()
        {
            // The table is built once and never changed afterwards.
            CreateImageDictionary();
        }

        /// <summary>
        ///     Gets the image name based on the requested <paramref name="angleStatus"/>
        /// </summary>
        /// <param name="angleStatus">
        ///     Requested angle status.
        /// </param>
        /// <returns>
        ///     Name of image.
        /// </returns>
        public string GetImageName(AngleStatus angleStatus)
        {
            // Any status not in the table shows the invalid image instead of throwing.
            if (!m_angleImages.ContainsKey(angleStatus))
            {
                return ROLL_INVALID_IMAGE_NAME;
            }

            return m_angleImages[angleStatus];
        }

        private void CreateImageDictionary()
        {
            // Keys must stay unique; a duplicate key in this initializer throws at construction.
            m_angleImages = new Dictionary<AngleStatus, string>
            {
                {AngleStatus.Invalid, ROLL_INVALID_IMAGE_NAME},
                {AngleStatus.NegativeIncrease, "RollNegativeIncrease"},
                {AngleStatus.NegativeMaintain, "RollNegativeMaintain"},
                {AngleStatus.NegativeReduce, "RollNegativeReduce"},
                {AngleStatus.PositiveIncrease, "RollPositiveIncrease"},
                {AngleStatus.PostiveMaintain, "RollPositiveMaintain"},
                {AngleStatus.PositiveReduce, "RollPositiveReduce"},
                {AngleStatus.ZeroIncrease, "RollZeroIncrease"},
                {AngleStatus.ZeroMaintain, "RollZeroMaintain"},
                {AngleStatus.ZeroReduce, "RollZeroReduce"},
            };
        }
    }
}
