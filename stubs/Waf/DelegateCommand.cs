// Stand-in for System.Waf.Applications.DelegateCommand (System.Waf is not served by the package registry).
using System.Windows.Input;

namespace System.Waf.Applications;

public class DelegateCommand : ICommand
{
    private readonly Action execute_;

    public DelegateCommand(Action execute)
    {
        execute_ = execute ?? throw new ArgumentNullException(nameof(execute));
    }

    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter) => true;

    public void Execute(object? parameter) => execute_();
}
