/*
 * Defines a filter that applies one optional comment setting to three image targets: JPEG
 * comments, GIF comments and a PNG text field. Each target becomes a packet field through _Slot,
 * which pairs it with a getter and a with-based setter for the Comment option.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

using Zenterel.Models.Filters;

namespace Zenterel.Filters.ImageTag;

public sealed record ImageCommentSetterOptions(
	[property: JsonPropertyName("comment")] ImageTagStringFieldOptions? Comment = null
);

[FilterPalette(FilterGroup.ImageTag, "Image Comment Setter")]
public sealed record ImageCommentSetterFilter(
	ImageCommentSetterOptions Options
) : ImageTagSetterFilterBase<ImageCommentSetterOptions>(Options) {
	/// <summary>
	/// All three slots share this key, and the PNG target also receives it as its text field name.
	/// </summary>
	public const string CommentFieldKey = "Comment";

	private static readonly IReadOnlyList<
		ImageTagSetterPacketField<ImageCommentSetterOptions>
	> _PacketFields =
	[
		_Slot(new JpegCommentTarget()),
		_Slot(new GifCommentTarget()),
		_Slot(new PngTextFieldTarget(CommentFieldKey)),
	];

	/// <summary>
	/// Starts with default options, so Comment is null.
	/// </summary>
	public ImageCommentSetterFilter() : this(new ImageCommentSetterOptions()) { }

	public override string Type => "ImageCommentSetter";
	public override string FixedApplyToLabel => "Image comments";
	private protected override IReadOnlyList<
		ImageTagSetterPacketField<ImageCommentSetterOptions>
	> PacketFields => _PacketFields;
	/// <summary>
	/// The record's with expression returns a copy, leaving this instance unchanged.
	/// </summary>
	private protected override ImageTagSetterFilterBase CloneWithOptions(
		ImageCommentSetterOptions options
	) => this with { Options = options };

	/// <summary>
	/// The setter lambda replaces only Comment and keeps any other option values.
	/// </summary>
	private static ImageTagSetterPacketField<ImageCommentSetterOptions> _Slot(
		IImageOverlayFilterTarget target
	) =>
		new(
			CommentFieldKey,
			target,
			x => x.Comment,
			(x, v) => x with { Comment = v }
		);
}
