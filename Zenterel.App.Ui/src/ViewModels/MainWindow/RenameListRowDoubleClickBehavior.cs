/*
 * Names the two choices for what a double-click on a rename list row does.
 */
namespace Zenterel.App.Ui.ViewModels.MainWindow;

public enum RenameListRowDoubleClickBehavior
{
    Edit,
    Add,
}
