using Client.Model.Calibration;
using Client.Services.Calibration.Steps;
using Client.ViewModel.Calibration;
using Core.Common;
using Core.Enums;
using Core.Model;
using System;

namespace Client.Services.Calibration
{
    public class CalibrationEngine : ICalibrationEngine, IDisposable
    {
        private const int INDICATOR_DATA_OBSERVER_CAPACITY = 1;

        private readonly ICalibrationStepFactory m_stepFactory;

        private readonly Core.Common.IObserver<IIndicatorViewModelData> m_indicatorViewModelDataObserver;
        private readonly IActionRepeater m_processIndicatorDataAction;

        private DeviceType m_deviceType;

        public CalibrationEngine(ICalibrationStepFactory stepFactory, Core.Common.IObserver<IIndicatorViewModelData> indicatorViewModelDataObserver, IActionRepeater processIndicatorDataAction)
        {
            m_stepFactory = stepFactory;
            m_indicatorViewModelDataObserver = InitializeSnapshotObserver(indicatorViewModelDataObserver);
            m_processIndicatorDataAction = InitializeActionRepeater(processIndicatorDataAction);
        }

        public ICalibrationStep Step { get; set; }

        public AngleStatus GetPitchAngleStatus(double? pitch)
        {
            return Step.GetPitchAngleStatus(pitch);
        }

        public AngleStatus GetRollAngleStatus(double? roll)
        {
            return Step.GetRollAngleStatus(roll);
        }

        public int? GetSerialNumber()
        {
            return Step.GetSerialNumberAsync().GetAwaiter().GetResult();
        }

        public double? GetSpanWeight()
        {
            return Step.GetSpanWeightAsync().GetAwaiter().GetResult();
        }

        public CalibrationViewModelData GetViewModelData()
        {
            return Step.CalibrationViewModelData;
        }

        public void InitializeCalibrationSelectionStep()
        {
            Step = m_stepFactory.CreateCalibrationSelectionStep(this);
        }

        public void InitializeLinearPointCalibration()
        {
            Step = m_stepFactory.CreateLinearPointFirstStep(this);
        }

        public void InitializeTwoPointCalibration()
        {
            Step = m_stepFactory.CreateTwoPointFirstStep(this);
        }

        public void InitializeReZeroCalibration()
        {
            Step = m_stepFactory.CreateReZeroFirstStep(this);
        }

        public void ProcessNext(CalibrationData inputData)
        {
            Step.ProcessNext(inputData);
        }

        public void ProcessPrevious()
        {
            Step.ProcessPrevious();
        }

        public void ProcessSkip()
        {
            Step.ProcessSkip();
        }

        public void ProcessFinish()
        {
            Step.ProcessFinish();
        }

        public DeviceType GetDeviceType()
        {
            return m_deviceType;
        }

        private IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater)
        {
            actionRepeater.Initialize(ProcessIndicatorData, 60.0);
            actionRepeater.Start();

            return actionRepeater;
        }

        private static Core.Common.IObserver<T> InitializeSnapshotObserver<T>(Core.Common.IObserver<T> observer)
        {
            observer.Initialize(INDICATOR_DATA_OBSERVER_CAPACITY);

            return observer;
        }

        public void Dispose()
        {
            ((IDisposable)m_indicatorViewModelDataObserver)?.Dispose();
            ((IDisposable)m_processIndicatorDataAction)?.Dispose();
        }

        public void ProcessIndicatorData()
        {
            try
            {
                TryProcessIndicatorData();
            }
            catch (Exception e)
            {
#if TRACE
                System.Diagnostics.Trace.WriteLine(e);
#endif
            }
        }

        private void TryProcessIndicatorData()
        {
            IIndicatorViewModelData indicatorData = m_indicatorViewModelDataObserver.TakeNext();

            m_deviceType = indicatorData.DeviceType;
        }
    }
}
