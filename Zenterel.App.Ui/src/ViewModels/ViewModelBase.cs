/*
 * Abstract base that gives derived view models ObservableObject's property-change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;
namespace Zenterel.App.Ui.ViewModels;
public abstract class ViewModelBase : ObservableObject {
}
