using Zenterel.App.Ui.ViewModels.FilterEditors;

namespace Zenterel.App.Ui.ViewModels.RenameList;

/// <summary>The Rename List gives the filter editors their sample items (GetSampleRenameItems, FindItemByFullPath).</summary>
public sealed partial class RenameListViewModel : IRenameListSamples;
