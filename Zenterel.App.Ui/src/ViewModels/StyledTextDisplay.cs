namespace Zenterel.App.Ui.ViewModels;

/// <summary>Rich text as a list of runs (text, optional weight and foreground key) for status and dialog text.</summary>
public sealed class StyledTextDisplay
{
  private StyledTextDisplay(IReadOnlyList<StyledTextRun> runs) => Runs = runs;

  /// <summary>No text at all.</summary>
  public static StyledTextDisplay Plain { get; } = new([]);

  public IReadOnlyList<StyledTextRun> Runs { get; }

  public bool IsEmpty => Runs.All(run => string.IsNullOrEmpty(run.Text));

  public static StyledTextDisplay FromRuns(params StyledTextRun[] runs) => new(runs.ToArray());

  public string ToPlainText() => string.Concat(Runs.Select(run => run.Text));
}
