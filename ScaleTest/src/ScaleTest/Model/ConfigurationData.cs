/*
 * Holds scale configuration values as a view model, with each property stored and read through the
 * ViewModelBase GetValue and SetValue pair, keyed by a lambda naming the property.
 */
namespace ScaleTest.Model
{
    using Core.Enums ;
    using Core.Windows.Wpf.ViewModels ;

    public class ConfigurationData : ViewModelBase
    {
        /// <summary>
        /// Nullable, so an unset threshold is distinct from zero; ZeroRange follows the same rule.
        /// </summary>
        public int? FinalWeightThreshold
        {
            get => GetValue ( ( ) => FinalWeightThreshold ) ;
            set => SetValue ( ( ) => FinalWeightThreshold , value ) ;
        }

        public bool IsValid
        {
            get => GetValue ( ( ) => IsValid ) ;
            set => SetValue ( ( ) => IsValid , value ) ;
        }

        public PrimaryUnits PrimaryUnits
        {
            get => GetValue ( ( ) => PrimaryUnits ) ;
            set => SetValue ( ( ) => PrimaryUnits , value ) ;
        }

        public string UserMessage
        {
            get => GetValue ( ( ) => UserMessage ) ;
            set => SetValue ( ( ) => UserMessage , value ) ;
        }

        public double? ZeroRange
        {
            get => GetValue ( ( ) => ZeroRange ) ;
            set => SetValue ( ( ) => ZeroRange , value ) ;
        }

        public bool DisableGreyJBoxOnlyData
        {
            get => GetValue(() => DisableGreyJBoxOnlyData);
            set => SetValue(() => DisableGreyJBoxOnlyData , value);
        }
    }
}
