using Client.Model.Calibration;
using System.Collections.Generic;

namespace Client.ViewModel.Calibration
{
    /// <summary>
    ///     Allows the retrieval of pitch <see cref="AngleStatus"/> image names.
    /// </summary>
    public class PitchAngleImages : IPitchAngleImages
    {
        private const string PITCH_INVALID_IMAGE_NAME = "PitchInvalid";

        private IDictionary<AngleStatus, string> m_angleImages;

        /// <summary>
        ///     Initializes a new instance of the <see cref="PitchAngleImages"/> class.
        /// </summary>
        public PitchAngleImages()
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
            // Any status not in the table, including values added to AngleStatus later, shows the
            // invalid image instead of throwing.
            if (!m_angleImages.ContainsKey(angleStatus))
            {
                return PITCH_INVALID_IMAGE_NAME;
            }

            return m_angleImages[angleStatus];
        }

        private void CreateImageDictionary()
        {
            // Keys must stay unique; a duplicate key in this initializer throws at construction.
            m_angleImages = new Dictionary<AngleStatus, string>
            {
                {AngleStatus.Invalid, PITCH_INVALID_IMAGE_NAME},
                {AngleStatus.NegativeIncrease, "PitchNegativeIncrease"},
                {AngleStatus.NegativeMaintain, "PitchNegativeMaintain"},
                {AngleStatus.NegativeReduce, "PitchNegativeReduce"},
                {AngleStatus.PositiveIncrease, "PitchPositiveIncrease"},
                {AngleStatus.PostiveMaintain, "PitchPositiveMaintain"},
                {AngleStatus.PositiveReduce, "PitchPositiveReduce"},
                {AngleStatus.ZeroIncrease, "PitchZeroIncrease"},
                {AngleStatus.ZeroMaintain, "PitchZeroMaintain"},
                {AngleStatus.ZeroReduce, "PitchZeroReduce"},
            };
        }
    }
}
