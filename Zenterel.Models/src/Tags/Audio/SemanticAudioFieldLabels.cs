using System.Linq;
using System.Runtime.CompilerServices;

namespace Zenterel.Models.Tags.Audio;

/// <summary>Human-readable labels for semantic audio fields, taken from the catalog.</summary>
public static class SemanticAudioFieldLabels
{
	/// <summary>
	/// Throws ArgumentOutOfRangeException when the field has no row in SemanticAudioFields.All.
	/// </summary>
	public static string For(SemanticAudioField field) => SemanticAudioFields.For(field).Label;
	
	/// <summary>Label for the first segment of a field, e.g. <c>Artist (first)</c>.</summary>
	public static string FirstSegment(SemanticAudioField field) => For(field) + " (first)";
}
