/*
 * Clears diagnostic flags, returning a bool, and builds diagnostic view-model data.
 */
using Client.ViewModel.Diagnostic;

namespace Client.Services.Diagnostic
{
  public interface IDiagnosticEngine
  {
    bool ClearDiagnosticFlags();
    DiagnosticViewModelData GetDiagnosticViewModelData();
  }
}
