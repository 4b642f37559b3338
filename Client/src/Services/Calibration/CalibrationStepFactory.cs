/*
 * Builds calibration steps, giving each one the same dispatcher, dialog factory and angle-ranger
 * factory, plus a reference to this factory so the step can build its successors. Create looks up
 * a StepType in a table of constructor lambdas filled once by the constructor and passes in the
 * current step, so the new step is built from it. The Create...FirstStep methods instead take an
 * engine directly, to begin the selection, two-point, re-zero or linear-point process when there
 * is no previous step. Every call returns a new step instance.
 */
using Client.Services.Application;
using Core.IO;
using System;
using System.Collections.Generic;
using Client.Services.Calibration.Steps;

namespace Client.Services.Calibration
{
    public class CalibrationStepFactory : ICalibrationStepFactory
    {
        private readonly ICommandDispatcher m_commandDispatcher;
        private readonly IDialogServiceFactory m_dialogServiceFactory;
        private readonly IAngleRangerFactory m_angleRangerFactory;

        /// <summary>
        /// Each lambda receives the previous step and a dispatcher; Create always passes
        /// m_commandDispatcher, so every step built here uses the same dispatcher.
        /// </summary>
        private IDictionary<StepType, Func<ICalibrationStep, ICommandDispatcher, ICalibrationStep>> m_createStepDictionary;

        /// <summary>
        /// Initialize runs in the constructor, so the table is filled before any call to Create.
        /// </summary>
        public CalibrationStepFactory(ICommandDispatcher commandDispatcher,
                                      IDialogServiceFactory dialogServiceFactory,
                                      IAngleRangerFactory angleRangerFactory)
        {
            m_commandDispatcher = commandDispatcher;
            m_dialogServiceFactory = dialogServiceFactory;
            m_angleRangerFactory = angleRangerFactory;
            Initialize();
        }

        /// <summary>
        /// A StepType without an entry makes the dictionary indexer throw KeyNotFoundException. For
        /// example, Create(StepType.CalibrateZero, current) returns a new CalibrateZero built with
        /// current as its step argument.
        /// </summary>
        public ICalibrationStep Create(StepType stepType, ICalibrationStep step)
        {
            return m_createStepDictionary[stepType].Invoke(step, m_commandDispatcher);
        }

        /// <summary>
        /// Uses the engine overload of the step constructor, for starting without a previous step.
        /// </summary>
        public ICalibrationStep CreateCalibrationSelectionStep(ICalibrationEngine calibrationEngine)
        {
            return new CalibrationProcessSelection(m_commandDispatcher, this, calibrationEngine, m_dialogServiceFactory, m_angleRangerFactory);
        }

        /// <summary>
        /// The two-point process starts at EnterSerialNumber, the same type as the
        /// StepType.SerialNumber entry, but built from an engine instead of a step.
        /// </summary>
        public ICalibrationStep CreateTwoPointFirstStep(ICalibrationEngine calibrationEngine)
        {
            return new EnterSerialNumber(m_commandDispatcher, this, calibrationEngine, m_dialogServiceFactory, m_angleRangerFactory);
        }

        /// <summary>
        /// The re-zero process starts at ReZeroScaleCalibration, also reachable later through
        /// StepType.ReZeroScaleCalibration.
        /// </summary>
        public ICalibrationStep CreateReZeroFirstStep(ICalibrationEngine calibrationEngine)
        {
            return new ReZeroScaleCalibration(m_commandDispatcher, this, calibrationEngine, m_dialogServiceFactory, m_angleRangerFactory);
        }

        /// <summary>
        /// The linear-point process starts at LinearPointStartReZero, the same type as the
        /// StepType.LinearPointStartReZero entry.
        /// </summary>
        public ICalibrationStep CreateLinearPointFirstStep(ICalibrationEngine calibrationEngine)
        {
            return new LinearPointStartReZero(m_commandDispatcher, this, calibrationEngine, m_dialogServiceFactory, m_angleRangerFactory);
        }

        /// <summary>
        /// The lambdas capture this, so the fields they use are read each time a step is created. A
        /// new StepType can be built through Create only after an entry is added here.
        /// </summary>
        private void Initialize()
        {
            m_createStepDictionary = new Dictionary<StepType, Func<ICalibrationStep, ICommandDispatcher, ICalibrationStep>>()
            {
                {StepType.SerialNumber, (step, dispatcher)=> {return new EnterSerialNumber(dispatcher, this, step, m_dialogServiceFactory, m_angleRangerFactory);}},
                {StepType.ZeroPitchAndRoll, (step, dispatcher)=> { return new ZeroPitchAndRoll(dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory);} },
                {StepType.CalibrateZero, (step, dispatcher)=>{ return new CalibrateZero(dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); }},
                {StepType.CalibrateForkOne, (step, dispatcher)=>{ return new CalibrateForkOne(dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); }},
                {StepType.CalibrateForkTwo, (step, dispatcher)=>{ return new CalibrateForkTwo(dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); }},
                {StepType.DisplayTrimValues, (step, dispatcher)=>{ return new DisplayTrimValues(dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); }},
                {StepType.ReZeroScale, (step, dispatcher)=>{ return new ReZeroScale(dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); }},
                {StepType.CalibratePositivePitchNoWeight,  (step, dispatcher)=>{ return new CalibratePositivePitchNoWeight (dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); }},
                {StepType.CalibrateNegativePitchNoWeight, (step, dispatcher)=>{ return new CalibrateNegativePitchNoWeight (dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); }},
                {StepType.CalibrateZeroPitchWithWeight, (step, dispatcher)=>{ return new CalibrateZeroPitchWithWeight (dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); }},
                {StepType.CalibratePositivePitchWithWeight, (step, dispatcher)=>{ return new CalibratePositivePitchWithWeight (dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); }},
                {StepType.CalibrateNegativePitchWithWeight,  (step, dispatcher)=>{ return new CalibrateNegativePitchWithWeight (dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); }},
                {StepType.EndOfTwoPointCalibration, (step, dispatcher)=>{ return new EndOfTwoPointCalibration(dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); }},
                {StepType.LinearPointStartReZero, (step, dispatcher)=>{ return new LinearPointStartReZero(dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); } },
                {StepType.CalibrateLinearPointOne, (step, dispatcher)=>{ return new CalibrateLinearPointOne(dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); } },
                {StepType.CalibrateLinearPointTwo, (step, dispatcher)=>{ return new CalibrateLinearPointTwo(dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); } },
                {StepType.CalibrateLinearPointThree, (step, dispatcher)=>{ return new CalibrateLinearPointThree(dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); } },
                {StepType.CalibrateLinearPointFour, (step, dispatcher)=>{ return new CalibrateLinearPointFour(dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); } },
                {StepType.CalibrateLinearPointFive, (step, dispatcher)=>{ return new CalibrateLinearPointFive(dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); } },
                {StepType.LinearPointFinalReZero, (step, dispatcher)=>{ return new LinearPointFinalReZero(dispatcher, this, step,m_dialogServiceFactory, m_angleRangerFactory); } },
                {StepType.EndOfLinearPointCalibration, (step, dispatcher)=>{ return new EndOfLinearPointCalibration(dispatcher, this, step, m_dialogServiceFactory, m_angleRangerFactory); }},
                {StepType.CalibrationProcessSelection, (step, dispatcher)=>{ return new CalibrationProcessSelection(dispatcher, this, step, m_dialogServiceFactory, m_angleRangerFactory); }},
                {StepType.EndOfRedJBoxTwoPointCalibration, (step, dispatcher)=>{ return new EndOfRedJBoxTwoPointCalibration(dispatcher,this,step,m_dialogServiceFactory,m_angleRangerFactory);}},
                {StepType.ReZeroScaleCalibration, (step, dispatcher)=>{ return new ReZeroScaleCalibration(dispatcher,this,step,m_dialogServiceFactory,m_angleRangerFactory);}},
                {StepType.EndOfReZeroCalibration, (step, dispatcher)=>{ return new EndOfReZeroCalibration(dispatcher,this,step,m_dialogServiceFactory,m_angleRangerFactory); }}
            };
        }
    }
}
