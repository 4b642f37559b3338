/*
 * Builds the parser that turns a raw stream-frame string into a T snapshot. It pairs a frame
 * pattern, built from the token handler factory, with either a static processor or a
 * pipe-delimited processor. Create picks one according to the forklift mode cached by the mode
 * service, while CreateProcessors builds all three variants side by side. Every call constructs
 * fresh pattern and processor objects, and nothing is cached here.
 */
using System.Collections.Generic;
using Core.Enums;
using Core.Model;
using Core.Parsers.CommandPatterns;
using log4net;
using Core.Services.Indicator;
using Core.Parsers.TokenHandlers;

namespace Core.Parsers
{
    public class CommandProcessorFactory<T> : ICommandProcessorFactory<T> where T : ICommandBase, new()
    {
        private readonly ILog m_logger;
        private readonly ITokenHandlerFactory<T> m_tokenHandlerFactory;
        private readonly IForkliftModeService m_forkliftModeService;

        public CommandProcessorFactory(ILog logger, ITokenHandlerFactory<T> tokenHandlerFactory,
            IForkliftModeService forkliftModeService)
        {
            m_logger = logger;
            m_tokenHandlerFactory = tokenHandlerFactory;
            m_forkliftModeService = forkliftModeService;
        }

        /// <summary>
        /// Only ForkliftMode.Static yields the non-delimited static processor; every other mode
        /// value falls through to the in-motion pipe-delimited one. The combined static and
        /// in-motion processor is never returned from here.
        /// </summary>
        public ICommandProcessor<T> Create()
        {
            if (m_forkliftModeService.GetCached() == ForkliftMode.Static)
            {
                return CreateStaticCommandProcessor();
            }

            return CreateInMotionCommandProcessor();
        }

        /// <summary>
        /// The keys are display labels, and a new dictionary with new processors is built on each
        /// call.
        /// </summary>
        public Dictionary<string, ICommandProcessor<T>> CreateProcessors()
        {
            return new Dictionary<string, ICommandProcessor<T>>
            {
                {"Static format (non delimited)", CreateStaticCommandProcessor()},
                {"In-Motion pipe delimited", CreateInMotionCommandProcessor()},
                {"Static and In-Motion pipe delimited", CreateInMotionAndStaticCommandProcessor()}
            };
        }
        
        private ICommandProcessor<T> CreateInMotionAndStaticCommandProcessor()
        {
            var commandPattern = new InMotionAndStaticStreamFrame<T>(m_tokenHandlerFactory);
            return new DelimitedCommandProcessor<T>(m_logger, commandPattern, '|');
        }

        private ICommandProcessor<T> CreateInMotionCommandProcessor()
        {
            var commandPattern = new InMotionStreamFrame<T>(m_tokenHandlerFactory);
            return new DelimitedCommandProcessor<T>(m_logger, commandPattern, '|');
        }

        private ICommandProcessor<T> CreateStaticCommandProcessor()
        {
            var commandPattern = new StaticStreamFrame<T>(m_tokenHandlerFactory);
            return new StaticCommandProcessor<T>(m_logger, commandPattern);
        }
    }
}
