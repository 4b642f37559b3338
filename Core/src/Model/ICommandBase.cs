/*
 * Fields shared by every parsed command result; processors and factories constrain their type
 * parameters to it.
 */
namespace Core.Model {
    using System;

    using Core.Enums;

    public interface ICommandBase {

        string CommandResponse { get; set; }

        bool IsValid { get; set; }

        CommandType Command { get; set; }

        int ScaleId { get; set; }

        DateTime DateTime { get; set; }
    }
}
