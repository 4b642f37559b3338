/*
 * Update turns a list of command-line arguments into CliArgs; Get returns a CliArgs.
 */
using System.Collections.Generic;
using Client.Model.Application;

namespace Client.Services.Application
{
  public interface ICliArgsService
  {
    CliArgs Update(List<string> cliArgs);
    CliArgs Get();
  }
}
