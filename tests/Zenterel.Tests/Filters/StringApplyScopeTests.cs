/*
 * Checks StringApplyScope, which picks a range of a string, hands that range to an edit function
 * and puts the result back in place. Positions are counted from 1 and are inclusive. A Right
 * anchor counts from the end of the string.
 */
using Zenterel.Models.Filters;

namespace Zenterel.Tests.Filters;

public class StringApplyScopeTests
{
    [Fact]
    public void Whole_scope_edits_the_whole_text()
    {
        Assert.Equal("HOLIDAY", StringApplyScope.Whole.Apply("holiday", s => s.ToUpperInvariant()));
    }

    [Fact]
    public void Range_counted_from_both_ends_edits_only_the_middle()
    {
        // 2nd from the left to 2nd from the right of "abcdef" is "bcde".
        var scope = new StringApplyScope(2, StringScopeAnchor.Left, 2, StringScopeAnchor.Right);
        Assert.Equal("aBCDEf", scope.Apply("abcdef", s => s.ToUpperInvariant()));
    }

    [Fact]
    public void Reversed_and_out_of_range_positions_are_swapped_and_clamped()
    {
        var reversed = new StringApplyScope(4, StringScopeAnchor.Left, 2, StringScopeAnchor.Left);
        // A start of 4 and an end of 2 are swapped to 2..4, so "bcd" is upper-cased.
        Assert.Equal("aBCDef", reversed.Apply("abcdef", s => s.ToUpperInvariant()));

        var pastEnd = new StringApplyScope(10, StringScopeAnchor.Left, 12, StringScopeAnchor.Left);
        // Both positions lie past the end of "abc", so the range becomes empty at the end, and the
        // edit on the empty text appends "!".
        Assert.Equal("abc!", pastEnd.Apply("abc", s => s + "!"));
    }
}
