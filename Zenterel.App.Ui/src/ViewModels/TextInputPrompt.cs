/*
 * Holds immutable dialog data: a text run with optional weight and colour resource key, and a text
 * prompt whose plain-text form joins the prompt and an optional note.
 */
using System;
namespace Zenterel.App.Ui.ViewModels;
public sealed class StyledTextRun {
	public StyledTextRun(string text) {
		Text = text;
	}
	public string Text {
		get;
	}
	public System.Nullable<Avalonia.Media.FontWeight> FontWeight {
		get;
		init;
	}
	public string ForegroundResourceKey {
		get;
		init;
	}
}
/// <summary>Dialog content for reusable free-text input, such as replacement prompts.</summary>
public sealed class TextInputPrompt {
	public required string Title {
		get;
		init;
	}
	public required StyledTextDisplay Prompt {
		get;
		init;
	}
	public StyledTextDisplay Note {
		get;
		init;
	}
	public required string DefaultValue {
		get;
		init;
	}
	public bool Multiline {
		get;
		init;
	}
	public string ToPlainText() {
		string text = Prompt.ToPlainText();
		// A null or empty note adds nothing, so no trailing blank lines appear.
		if(Note == null || Note.IsEmpty) {
			return text;
		}
		// One blank line separates the prompt from the note.
		return (text + "\n\n") + Note.ToPlainText();
	}
}
