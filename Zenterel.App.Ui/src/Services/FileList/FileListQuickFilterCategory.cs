namespace Zenterel.App.Ui.Services.FileList;

/// <summary>One quick-filter button of the File List: the mask it sets, its tooltip, automation id and icon template key.</summary>
public sealed record FileListQuickFilterCategory(string Mask, string Tooltip, string AutomationId, string IconTemplateKey);
