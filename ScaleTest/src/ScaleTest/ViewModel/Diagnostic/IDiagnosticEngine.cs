/*
 * Declares an engine that clears diagnostic flags, reporting a boolean, and builds a
 * DiagnosticViewModelData.
 */
namespace ScaleTest.ViewModel.Diagnostic
{
    public interface IDiagnosticEngine
    {
        bool ClearDiagnosticFlags();

        DiagnosticViewModelData GetDiagnosticViewModelData();
    }
}
