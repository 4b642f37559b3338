/*
 * Groups client and service user-mode settings for one mode and supplies built-in defaults for
 * modes "102", "103" and "203". A private method builds a fresh dictionary from mode id to
 * ApplicationSettingsData on each call. Two public methods project that dictionary into a list of
 * client or service settings, copying each key into the settings' Id. Because the dictionary is
 * rebuilt every time, callers get new objects and can change them without affecting later calls.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Model.Settings
{
    public class ApplicationSettingsData
    {
        /// <summary>
        /// Both halves are created up front, so neither is null after construction, and an object
        /// initializer that omits one keeps this default.
        /// </summary>
        public ApplicationSettingsData()
        {
            ClientUserModeSettings = new ClientUserModeSettings();
            ServiceUserModeSettings = new ServiceUserModeSettings();
        }
        public ClientUserModeSettings ClientUserModeSettings { get; set; }
        public ServiceUserModeSettings ServiceUserModeSettings { get; set; }
       
    }

    public static class ApplicationSettingsDataDefaults
    {
        /// <summary>
        /// Returns one element per dictionary entry, each with Id set to its mode key. For "102"
        /// that is a client setting that launches the mini indicator at 400 by 79 with an 83-wide
        /// button.
        /// </summary>
        public static List<ClientUserModeSettings> GetClientUserModeSettingsDefaults()
        {
            return GetApplicationSettingsDefaults().Select(x =>
            { var userModeData = x.Value.ClientUserModeSettings;
                userModeData.Id = x.Key;
                return userModeData;
            }).ToList();
        }

        /// <summary>
        /// Every entry yields a service setting, even "102", whose initializer gives none. That
        /// entry keeps the default ServiceUserModeSettings created by the ApplicationSettingsData
        /// constructor, and its empty Id is overwritten with "102" here.
        /// </summary>
        public static List<ServiceUserModeSettings> GetServiceUserModeSettingsDefaults()
        {
            return GetApplicationSettingsDefaults().Select(x =>
            {
                var userModeData = x.Value.ServiceUserModeSettings;
                userModeData.Id = x.Key;
                return userModeData;
            }).ToList();
        }

        static Dictionary<string, ApplicationSettingsData> GetApplicationSettingsDefaults()
        {
            // Entries "103" and "203" hold identical values: a 600 by 93 mini indicator at left
            // 427 and top 0, 110-wide buttons, and TCP/IP printer settings on port 23456. These
            // fit the button rules: ValidateButtonWidth(110, 93, 600) has caps (93 - 20) × 1.507 =
            // 110.011 and (600 - 150) / 3 = 150, so 110 is kept.
            return new Dictionary<string, ApplicationSettingsData>()
            {
                {
                    "102", new ApplicationSettingsData
                    {
                        ClientUserModeSettings = new ClientUserModeSettings
                        {
                            LaunchWithMiniIndicator = true,
                            MiniIndicatorSettings = new MiniIndicatorSettings
                            {
                                WindowTopPosition = 657,
                                WindowLeftPosition = 621,
                                WindowHeight = 79,
                                WindowWidth = 400,
                                ForcePositionWhenLaunched = true,
                                ButtonWidth = 83
                            }
                        }
                    }
                },
                {
                    "103", new ApplicationSettingsData
                    {
                        ClientUserModeSettings = new ClientUserModeSettings { LaunchWithMiniIndicator = true,
                            MiniIndicatorSettings = new MiniIndicatorSettings { WindowTopPosition = 0, WindowLeftPosition = 427, WindowHeight  = 93, WindowWidth = 600,ForcePositionWhenLaunched = true,
                                ButtonWidth = 110}
                        },
                        ServiceUserModeSettings = new ServiceUserModeSettings
                        {
                             PrinterCommunicationSettings =  new CommunicationSettings()
                            {
                                 CommunicationMethod = Core.Communications.CommunicationMethods.TCPIP,
                                EthernetSettings = new EthernetSettings(){IpAddress = "127.0.0.1", TcpPort = 23456},
                                 SerialPortSettings = new SerialPortSettings()
                            }
                        }
                    }
                },

                {
                    "203", new ApplicationSettingsData{
                        ClientUserModeSettings = new ClientUserModeSettings { LaunchWithMiniIndicator = true,
                            MiniIndicatorSettings = new MiniIndicatorSettings { WindowTopPosition = 0, WindowLeftPosition = 427, WindowHeight = 93, WindowWidth = 600, ForcePositionWhenLaunched = true,
                                ButtonWidth = 110} },
                        ServiceUserModeSettings = new ServiceUserModeSettings
                        {
                            PrinterCommunicationSettings = new CommunicationSettings()
                            {
                                CommunicationMethod = Core.Communications.CommunicationMethods.TCPIP,
                                EthernetSettings = new EthernetSettings() { IpAddress = "127.0.0.1", TcpPort = 23456 },
                                SerialPortSettings = new SerialPortSettings()
                            }
                        }
                    }
                },
            };
        }
    }
}
