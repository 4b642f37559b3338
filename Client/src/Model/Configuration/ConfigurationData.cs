/*
 * Holds configuration values as properties that keep their storage in the ViewModelBase base
 * class. Each getter and setter passes GetValue or SetValue a lambda that names the property as
 * its key. The nullable thresholds and ranges can stay unset.
 */
using Core.Enums;
using Core.Windows.Wpf.ViewModels;

namespace Client.Model.Configuration
{
    public class ConfigurationData : ViewModelBase
    {
        public int? FinalWeightThreshold
        {
            // The lambda names the property to the base class, so the key follows a rename of the
            // property.
            get => GetValue(() => FinalWeightThreshold);
            set => SetValue(() => FinalWeightThreshold, value);
        }

        public bool IsValid
        {
            get => GetValue(() => IsValid);
            set => SetValue(() => IsValid, value);
        }
        
        public PrimaryUnits PrimaryUnits
        {
            get => GetValue(() => PrimaryUnits);
            set => SetValue(() => PrimaryUnits, value);
        }

        public string UserMessage
        {
            get => GetValue(() => UserMessage);
            set => SetValue(() => UserMessage, value);
        }
        
        public double? ZeroRange
        {
            get => GetValue(() => ZeroRange);
            set => SetValue(() => ZeroRange, value);
        }
        
        public bool DisableGreyJBoxOnlyData
        {
            get => GetValue(() => DisableGreyJBoxOnlyData);
            set => SetValue(() => DisableGreyJBoxOnlyData, value);
        }
    }
}
