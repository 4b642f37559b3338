/*
 * Holds per-mode client settings and the mini indicator window geometry, with rules that clamp the
 * geometry to usable sizes. ClientSettingsData keeps a list of modes and the current mode id, and
 * each ClientUserModeSettings owns one MiniIndicatorSettings. ValidateData clamps height and width
 * first and then limits the button width using the already clamped values, so that order must be
 * kept.
 */
using Core.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Model.Settings
{
    public class  ClientSettingsData
    {
        public ClientSettingsData()
        {
            UserModes = new List<ClientUserModeSettings>();
            CurrentUserModeId = "";
        }
        public string CurrentUserModeId { get; set; }
        public List<ClientUserModeSettings> UserModes { get; set; }
    }

    public class ClientUserModeSettings
    {
        public ClientUserModeSettings()
        {
            Id = "";
            LaunchWithMiniIndicator = false;
            MiniIndicatorSettings = new MiniIndicatorSettings();
        }
        public string Id { get; set; }
        public bool LaunchWithMiniIndicator { get; set; }
        public MiniIndicatorSettings MiniIndicatorSettings { get; set; }

    }

    public class MiniIndicatorSettings
    {
        public MiniIndicatorSettings()
        {
            ForcePositionWhenLaunched = false;
            WindowLeftPosition = 0;
            WindowTopPosition = 0;
            ButtonWidth = 150;
            WindowWidth = 500;
            WindowHeight = 167;
        }

        /// <summary>
        /// Any non-zero width under 70 returns 70 at once, skipping the caps, while 0 goes on to
        /// the caps and stays 0 whenever the smallest cap is non-negative. Otherwise the width is
        /// limited to the least of the height cap, the width cap and 400, then floored. With the
        /// defaults 150, 167 and 500, the caps are 221.529, 116.667 and 400, so 150 becomes 116.
        /// </summary>
        public static double ValidateButtonWidth(double buttonWidth, double windowHeight, double windowWidth)
        {
            if (buttonWidth < 70 && !buttonWidth.Equals(0))
            {
                return 70;
            }

            var maxButtonWidthBasedOnWindowHeight = MaxButtonWidthBasedOnWindowHeight(windowHeight);
            var maxButtonWidthBasedOnWindowWidth = MaxButtonWidthBasedOnWindowWidth(windowWidth);
            var maxButtonWidth = Min(maxButtonWidthBasedOnWindowHeight, maxButtonWidthBasedOnWindowWidth, 400);

            buttonWidth = (buttonWidth <= maxButtonWidth) ? buttonWidth : maxButtonWidth;
            return Math.Floor(buttonWidth);
        }

        public void ValidateData()
        {
            WindowHeight = MiniIndicatorSettings.ValidateWindowHeight(WindowHeight);
            WindowWidth = MiniIndicatorSettings.ValidateWindowWidth(WindowWidth);
            ButtonWidth = MiniIndicatorSettings.ValidateButtonWidth(this.ButtonWidth, this.WindowHeight, WindowWidth);
        }

        /// <summary>
        /// Heights under 67 become 67, and larger values pass unchanged. At 67 the height cap is
        /// (67 - 20) × 1.507 = 70.829, just above the 70 button minimum.
        /// </summary>
        public static double ValidateWindowHeight(double value)
        {
            if (value < 67)
                value = 67;
            return value;
        }
        /// <summary>
        /// Widths under 400 become 400, which gives a width cap of (400 - 150) / 3 ≈ 83.33.
        /// </summary>
        public static double ValidateWindowWidth(double value)
        {
            if (value < 400)
                value = 400;
            return value;
        }

        private static double MaxButtonWidthBasedOnWindowHeight(double windowHeight)
        {
            return (windowHeight - 20) * 1.507;
        }
        private static double MaxButtonWidthBasedOnWindowWidth(double windowWidth)
        {
            return (windowWidth - 150) / 3;
        }

        private static double Min(double val1, double val2, double val3)
        {
            return Math.Min(val1, Math.Min(val2, val3));
        }

        public double ButtonWidth { get; set; }
        public bool ForcePositionWhenLaunched { get; set; }
        public double WindowHeight { get; set; }
        public double WindowLeftPosition { get; set; }
        public double WindowTopPosition { get; set; }
        public double WindowWidth { get; set; }
    }

}
