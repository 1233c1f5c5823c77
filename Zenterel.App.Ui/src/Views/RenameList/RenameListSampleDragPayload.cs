using Avalonia.Input;

namespace Zenterel.App.Ui.Views.RenameList;

/// <summary>A Rename List row dragged onto a filter editor as a sample: the row's original full path (in-process only).</summary>
public sealed record RenameListSampleDragPayload(string FullPath)
{
    public static DataFormat<RenameListSampleDragPayload> Format { get; } =
        DataFormat.CreateInProcessFormat<RenameListSampleDragPayload>("zenterel-rename-list-sample");

    public static RenameListSampleDragPayload? TryRead(IDataTransfer? dataTransfer) => dataTransfer?.TryGetValue(Format);

    public DataTransfer ToDataTransfer()
    {
        var transfer = new DataTransfer();
        transfer.Add(DataTransferItem.Create(Format, this));
        return transfer;
    }
}
