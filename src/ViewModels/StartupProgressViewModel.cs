/*
 * Holds the startup window's progress, error and EULA state, and raises PropertyChanged on each
 * change so bindings update. Startup code reports steps through SetStatus or SetError and awaits
 * WaitEulaAcceptanceAsync. That task completes when AcceptEulaCommand runs with the EULA ticked,
 * or at once if ShowEula is false when the wait starts.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Threading.Tasks;
using ClubManager.Services;
using ClubManager.Commands;

namespace ClubManager.ViewModels;

/// <summary>
/// Representa el estado de progreso y EULA que se muestra en la ventana de arranque.
/// </summary>
public class StartupProgressViewModel : INotifyPropertyChanged
{
    private int _progressValue;
    private string _currentStep = "Inicializando…";
    private string? _errorMessage;
    private bool _showEula;
    private bool _eulaAccepted;
    private string? _eulaText = EulaService.LoadEulaText();
    private bool _initializationRunning;
    private bool _canRetry;
    /// <summary>
    /// Completed at most once; TrySetResult makes any later call a no-op, so the EULA wait never
    /// blocks again after the first completion.
    /// </summary>
    private readonly TaskCompletionSource<bool> _eulaTcs = new();

    /// <summary>Valor de 0 a 100 para la barra.</summary>
    public int ProgressValue
    {
        get => _progressValue;
        private set { _progressValue = value; OnPropertyChanged(); }
    }

    public string CurrentStep
    {
        get => _currentStep;
        private set { _currentStep = value; OnPropertyChanged(); }
    }

    public string? ErrorMessage
    {
        get => _errorMessage;
        private set
        {
            _errorMessage = value;
            OnPropertyChanged();
            // HasError is computed from ErrorMessage, so its change must be announced here or
            // bindings to it would stay stale.
            OnPropertyChanged(nameof(HasError));
        }
    }

    /// <summary>
    /// A message of only whitespace counts as no error.
    /// </summary>
    public bool HasError => !string.IsNullOrWhiteSpace(ErrorMessage);

    public bool ShowEula
    {
        get => _showEula;
        set { _showEula = value; OnPropertyChanged(); }
    }

    public bool EulaAccepted
    {
        get => _eulaAccepted;
        set
        {
            // Skipping unchanged values avoids needless notifications and command re-evaluation.
            if (_eulaAccepted != value)
            {
                _eulaAccepted = value;
                OnPropertyChanged();
                // Actualiza el estado de comandos enlazados
                (AcceptEulaCommand as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }
    }

    public string? EulaText
    {
        get => _eulaText;
        set { _eulaText = value; OnPropertyChanged(); }
    }

    public bool InitializationRunning
    {
        get => _initializationRunning;
        set { _initializationRunning = value; OnPropertyChanged(); }
    }

    public bool CanRetry
    {
        get => _canRetry;
        set { _canRetry = value; OnPropertyChanged(); }
    }

    public ICommand AcceptEulaCommand { get; }

    public ICommand RetryCommand { get; }

    public StartupProgressViewModel()
    {
        // Acceptance is allowed only while the EULA is visible and its box is ticked.
        AcceptEulaCommand = new RelayCommand(AcceptEula, () => EulaAccepted && ShowEula);
        RetryCommand = new RelayCommand(() =>
        {
            ErrorMessage = null;
            CanRetry = false;
        }, null);
    }

    private void AcceptEula()
    {
        // Re-checks acceptance so a direct execution without the tick does nothing.
        if (!EulaAccepted) return;

        ShowEula = false;
        InitializationRunning = true;
        _eulaTcs.TrySetResult(true);
    }

    /// <summary>
    /// Espera hasta que el usuario acepte el EULA (o si no debe mostrarse, devuelve true inmediatamente).
    /// </summary>
    public Task WaitEulaAcceptanceAsync()
    {
        // ShowEula must already be true here for the wait to block; otherwise the task completes
        // immediately.
        if (!ShowEula) _eulaTcs.TrySetResult(true);
        return _eulaTcs.Task;
    }

    public void SetStatus(string step, int progress)
    {
        CurrentStep = step;
        // Out-of-range values are clamped, e.g. 150 becomes 100 and -5 becomes 0.
        ProgressValue = Math.Clamp(progress, 0, 100);
    }

    public void SetError(string message)
    {
        ErrorMessage = message;
        CurrentStep = "Error";
        // An error stops the running state and enables retry, which RetryCommand later resets.
        InitializationRunning = false;
        CanRetry = true;
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged([CallerMemberName] string? prop = null)
        => PropertyChanged?.Invoke(this, new(prop));
}
