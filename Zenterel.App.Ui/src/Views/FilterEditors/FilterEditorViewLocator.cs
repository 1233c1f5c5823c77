using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Zenterel.App.Ui.ViewModels.FilterEditors;

namespace Zenterel.App.Ui.Views.FilterEditors;

/// <summary>
/// Maps an options editor view model to its view by name: <c>…ViewModels.FilterEditors.Groups.Case.XFilterEditorViewModel</c>
/// is shown by <c>…Views.FilterEditors.Groups.Case.XFilterEditorView</c> (same assembly, parameterless constructor).
/// </summary>
public sealed class FilterEditorViewLocator : IDataTemplate
{
    public Control? Build(object? param)
    {
        if (param is null)
        {
            return null;
        }

        Type? viewType = ViewTypeFor(param.GetType());
        return viewType is null
            ? new TextBlock { Text = $"No view for {param.GetType().Name}." }
            : (Control)Activator.CreateInstance(viewType)!;
    }

    public bool Match(object? data) => data is FilterOptionsEditorViewModel;

    /// <summary>The view type of <paramref name="viewModelType"/>, or null when there is none.</summary>
    public static Type? ViewTypeFor(Type viewModelType)
    {
        string name = viewModelType.FullName!.Replace(".ViewModels.", ".Views.", StringComparison.Ordinal);
        if (name.EndsWith("ViewModel", StringComparison.Ordinal))
        {
            name = name[..^"Model".Length];
        }

        return viewModelType.Assembly.GetType(name) is { } type && typeof(Control).IsAssignableFrom(type) ? type : null;
    }
}
