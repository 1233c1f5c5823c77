/*
 * Converts one legacy preset filter element into a new filter object by looking up a factory for
 * its type key and reading that filter's settings from the inner XML element. Most factories first
 * call _TryStringApply to get the target and apply scope. If that fails they return null, which
 * means the filter is skipped. Any parse warning goes into the shared warnings list that every
 * helper appends to. Filters that need an external list file find it through the search
 * directories; if the file can't be read they are still created with empty data and a warning.
 * Text that may hold format placeholders goes through RewriteFormatString, which can add warnings
 * too, and counter settings that don't fit a counter layout become a Formatter filter instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Zenterel.Filters;
using Zenterel.Filters.Attributes;
using Zenterel.Filters.Audio;
using Zenterel.Filters.Case;
using Zenterel.Filters.Formatting;
using Zenterel.Filters.Misc;
using Zenterel.Filters.Replace;
using Zenterel.Filters.Space;
using Zenterel.Filters.Trimming;
using Zenterel.Models.Filters;
using Zenterel.Models.Media;
using Zenterel.Models.Tags.Audio;

namespace Zenterel.Engine.Migration
{
    internal static partial class Zenterel7PresetFilterMapper
    {
        /// <summary>
        /// Keys are legacy type names and need not match the new class names; for example
        /// "SeparateCapTextFilter" builds a SeparateCapitalizedTextFilter and
        /// "RemoveDuplicatesFilter" builds a ShrinkDuplicateCharactersFilter. Only the casing,
        /// replace and name list factories use the search directories argument, which is why most
        /// lambdas discard their second parameter. A factory that returns null marks the filter as
        /// skipped.
        /// </summary>
        private static Dictionary<string, FilterFactory> _BuildTypeKeyToFactory()
        {
            // Ordinal comparison makes lookups case-sensitive, so a key differing only in letter
            // case is treated as unknown.
            var map = new Dictionary<string, FilterFactory>(StringComparer.Ordinal)
            {
                // Case
                ["CapitalizeAfterFilter"] = (inner, _, warnings) =>
                    _String(inner, warnings, (target, scope) => new CapitalizeAfterFilter(
                        target,
                        new CapitalizeAfterOptions(
                            Zenterel7PresetXml.ReadString(inner, "CharList", ",!()[]{};-")),
                        scope)),
                ["CasingListFilter"] = _CasingList,
                ["LettersCaseFilter"] = (inner, _, warnings) => _LettersCase(inner, warnings),
                ["SentenceEndCharsFilter"] = (inner, _, _) =>
                    new SentenceEndCharactersFilter(
                        new SentenceEndCharactersOptions(
                            Zenterel7PresetXml.ReadString(inner, "CharList", ".!?"))),
                ["UppercaseInitialsFilter"] = (inner, _, warnings) =>
                    _String(inner, warnings, (target, scope) => new UppercaseInitialsFilter(target, scope)),

                // Space
                ["RemoveSpacesFilter"] = (inner, _, warnings) =>
                    _String(inner, warnings, (target, scope) => new RemoveSpacesFilter(target, scope)),
                ["SeparateCapTextFilter"] = (inner, _, warnings) =>
                    _String(inner, warnings, (target, scope) => new SeparateCapitalizedTextFilter(target, scope)),
                ["ShrinkSpacesFilter"] = (inner, _, warnings) =>
                    _String(inner, warnings, (target, scope) => new ShrinkSpacesFilter(target, scope)),
                ["SpaceAfterFilter"] = (inner, _, warnings) =>
                    _String(inner, warnings, (target, scope) => new SpaceAfterFilter(
                        target,
                        new SpaceAfterOptions(
                            Zenterel7PresetXml.ReadString(inner, "CharList", ""),
                            Zenterel7PresetXml.ReadBool(inner, "AlphaNumOnly", false)),
                        scope)),
                ["SpaceAroundFilter"] = (inner, _, warnings) =>
                    _String(inner, warnings, (target, scope) => new SpaceAroundFilter(
                        target,
                        new SpaceAroundOptions(
                            Zenterel7PresetXml.ReadString(inner, "CharList", ""),
                            Zenterel7PresetXml.ReadBool(inner, "AlphaNumOnly", false)),
                        scope)),
                ["SpaceCharFilter"] = (inner, _, warnings) => _SpaceCharacter(inner, warnings),

                // Trimming
                ["LeftExtractFilter"] = (inner, _, warnings) => _Count(inner, warnings,
                    (t, o, s) => new ExtractLeftFilter(t, o, s)),
                ["RightExtractFilter"] = (inner, _, warnings) => _Count(inner, warnings,
                    (t, o, s) => new ExtractRightFilter(t, o, s)),
                ["RemoveDuplicatesFilter"] = (inner, _, warnings) =>
                    _String(inner, warnings, (target, scope) => new ShrinkDuplicateCharactersFilter(
                        target,
                        new ShrinkDuplicateCharactersOptions(Zenterel7PresetXml.ReadChar(inner, "DupChar", '-')),
                        scope)),
                ["TrimBetweenFilter"] = (inner, _, warnings) => _TrimBetween(inner, warnings),
                ["LeftTrimFilter"] = (inner, _, warnings) => _Count(inner, warnings,
                    (t, o, s) => new TrimLeftFilter(t, o, s)),
                ["RightTrimFilter"] = (inner, _, warnings) => _Count(inner, warnings,
                    (t, o, s) => new TrimRightFilter(t, o, s)),
                ["LeftTrimSpacesFilter"] = (inner, _, warnings) =>
                    _String(inner, warnings, (target, scope) => new StripSpacesLeftFilter(target, scope)),
                ["RightTrimSpacesFilter"] = (inner, _, warnings) =>
                    _String(inner, warnings, (target, scope) => new StripSpacesRightFilter(target, scope)),

                // Replace / format
                ["CleanerFilter"] = (inner, _, warnings) => _Cleaner(inner, warnings),
                ["ReplaceListFilter"] = _ReplaceList,
                ["ReplacerFilter"] = (inner, _, warnings) => _Replacer(inner, warnings),
                ["CounterFilter"] = (inner, _, warnings) => _Counter(inner, warnings),
                ["FormatterFilter"] = (inner, _, warnings) => _Formatter(inner, warnings),
                ["InserterFilter"] = (inner, _, warnings) => _Inserter(inner, warnings),
                ["NameListFilter"] = _NameList,
                ["TokenMoverFilter"] = (inner, _, warnings) => _TokenMover(inner, warnings),

                // Audio / ID3
                ["ID3V2SetterFilter"] = (inner, _, warnings) => _Id3v2Setter(inner, warnings),

                // Attributes / time
                ["AttrsSetterFilter"] = (inner, _, _) => _AttributesSetter(inner),
                ["DateSetterFilter"] = (inner, _, _) => _DateSetter(inner),
                ["TimeSetterFilter"] = (inner, _, _) => _TimeSetter(inner),
                ["TimeShifterFilter"] = (inner, _, warnings) => _TimeShifter(inner, warnings),

                // Misc
                ["FixLZFilter"] = (inner, _, warnings) => _FixLeadingZeros(inner, warnings),
                ["MoverFilter"] = (inner, _, warnings) => _PathMover(inner, warnings),
                ["StripParFilter"] = (inner, _, warnings) => _StripParentheses(inner, warnings),
                ["FreeDbFilter"] = (_, _, warnings) => { warnings.Add("skipped filter FreeDbFilter."); return null; },
            };
            // These entries are added after the initializer so that the alias keys below can fetch
            // the same delegate by lookup. The tag remover ignores every XML setting and removes
            // all tags with no block list.
            map["AudioTagRemoverFilter"] = (_, _, _) => new TagRemoverFilter(
                new TagRemoverOptions(RemoveAllTags: true, Blocks: null));
            // Both legacy keys share one delegate, so an ID3 remover element imports exactly like
            // a generic audio tag remover.
            map["ID3RemoverFilter"] = map["AudioTagRemoverFilter"];
            map["AudioTagSetterFilter"] = (inner, _, warnings) => _AudioTagSetter(inner, warnings);
            // ID3 setter elements are read with the same field names and states as the generic
            // audio tag setter.
            map["ID3SetterFilter"] = map["AudioTagSetterFilter"];
            return map;
        }

        /// <summary>
        /// Shared path for filters that need only a target and a scope. Because the create callback
        /// is skipped when parsing fails, no filter is ever built from the out values of a failed
        /// parse.
        /// </summary>
        private static BaseFilter? _String(
            XElement inner,
            List<string> warnings,
            Func<FilterTarget, StringApplyScope, BaseFilter> create)
        {
            if (!_TryStringApply(inner, warnings, out var target, out var scope))
            {
                return null;
            }

            return create(target, scope);
        }

        /// <summary>
        /// Used by the extract and trim left/right filters. TrimLen, with 1 as its default, becomes
        /// the character count handed to the filter, for example TrimLen 3 with LeftTrimFilter
        /// gives a TrimLeftFilter with count 3.
        /// </summary>
        private static BaseFilter? _Count(
            XElement inner,
            List<string> warnings,
            Func<FilterTarget, CountFilterOptions, StringApplyScope, BaseFilter> create)
        {
            if (!_TryStringApply(inner, warnings, out var target, out var scope))
            {
                return null;
            }

            var chars = Zenterel7PresetXml.ReadInt(inner, "TrimLen", 1);
            return create(target, new CountFilterOptions(chars), scope);
        }

        /// <summary>
        /// The warning is recorded whenever one is produced, even when parsing succeeds, so a
        /// filter can import while still leaving a note in the warnings list. The return value
        /// alone decides whether the caller goes on.
        /// </summary>
        private static bool _TryStringApply(
            XElement inner,
            List<string> warnings,
            out FilterTarget target,
            out StringApplyScope scope)
        {
            var ok = Zenterel7PresetXml.TryParseStringApply(inner, out target, out scope, out var warning);
            if (warning != null)
            {
                warnings.Add(warning);
            }

            return ok;
        }

        /// <summary>
        /// The list path is resolved against the search directories. When the file can't be read,
        /// the parse callback isn't called; the given warning is added and an empty array is
        /// returned, so the list filter is still created, just with no entries. On success the text
        /// is assumed non-null, as the null-forgiving operator shows.
        /// </summary>
        private static IReadOnlyList<T> _ReadListOrWarn<T>(
            string path,
            IReadOnlyList<string> listSearchDirectories,
            List<string> warnings,
            string missingWarning,
            Func<string, IReadOnlyList<T>> parse)
        {
            if (!Zenterel7PresetXml.TryReadListFile(path, listSearchDirectories, out var fileText, out _))
            {
                warnings.Add(missingWarning);
                return Array.Empty<T>();
            }

            return parse(fileText!);
        }

        /// <summary>
        /// The words come from the external casing list file. AlwaysUppercaseSentenceStart is
        /// passed with true as its default.
        /// </summary>
        private static BaseFilter? _CasingList(
            XElement inner,
            IReadOnlyList<string> listSearchDirectories,
            List<string> warnings)
        {
            if (!_TryStringApply(inner, warnings, out var target, out var scope))
            {
                return null;
            }

            var words = _ReadListOrWarn(
                Zenterel7PresetXml.ReadString(inner, "CasingListPath", ""),
                listSearchDirectories,
                warnings,
                "Casing List file not found; imported with empty words.",
                Zenterel7PresetXml.ParseCasingListLines);

            var alwaysSentence = Zenterel7PresetXml.ReadBool(inner, "AlwaysUppercaseSentenceStart", true);
            return new CasingListFilter(
                target,
                new CasingListOptions(words, alwaysSentence),
                scope);
        }

        /// <summary>
        /// Maps the Style name onto LettersCaseMode. The skip-word list isn't read from XML; it
        /// always uses the library default.
        /// </summary>
        private static BaseFilter? _LettersCase(XElement inner, List<string> warnings)
        {
            if (!_TryStringApply(inner, warnings, out var target, out var scope))
            {
                return null;
            }

            var style = Zenterel7PresetXml.ReadString(inner, "Style", "Capitalize");
            LettersCaseMode mode;
            // "ToggleCase" is matched first because its name differs from the InvertCase member it
            // maps to.
            if (style.Equals("ToggleCase", StringComparison.OrdinalIgnoreCase))
            {
                mode = LettersCaseMode.InvertCase;
            }
            else if (!Enum.TryParse(style, true, out mode))
            {
                // A Style that names no enum member falls back to Capitalize. Enum.TryParse also
                // accepts numeric text, so a value like "1" is parsed as that underlying number
                // and does not fall back.
                mode = LettersCaseMode.Capitalize;
            }

            return new LettersCaseFilter(
                target,
                new LettersCaseOptions(
                    mode,
                    LettersCaseOptions.DefaultCapitalizeSkipWords,
                    Zenterel7PresetXml.ReadInt(inner, "CapitalPercent", 50),
                    Zenterel7PresetXml.ReadBool(inner, "FixedPlaces", false)),
                scope);
        }

        /// <summary>
        /// Builds the list of tokens to replace with the chosen space character. Example: with
        /// DefSpace true the space character is ' ', so " " is dropped by _AddReplacement, and with
        /// the other flags at their defaults the list becomes ["_", "%20"].
        /// </summary>
        private static BaseFilter? _SpaceCharacter(XElement inner, List<string> warnings)
        {
            if (!_TryStringApply(inner, warnings, out var target, out var scope))
            {
                return null;
            }

            var spaceChar = _ReadSpaceCharacter(inner);
            var replacements = new List<string>();
            _AddReplacement(replacements, Zenterel7PresetXml.ReadBool(inner, "ReplaceSpaces", true), " ", spaceChar);
            _AddReplacement(replacements, Zenterel7PresetXml.ReadBool(inner, "ReplaceUnderscores", true), "_", spaceChar);
            _AddReplacement(replacements, Zenterel7PresetXml.ReadBool(inner, "Replace20s", true), "%20", spaceChar);

            // A custom token is added only when ReplaceCustom is set and ReplaceCustomStr is
            // non-empty. It still goes through the same self-replacement check as the built-in
            // tokens.
            if (Zenterel7PresetXml.ReadBool(inner, "ReplaceCustom", false))
            {
                var custom = Zenterel7PresetXml.ReadString(inner, "ReplaceCustomStr", "");
                _AddReplacement(replacements, custom.Length > 0, custom, spaceChar);
            }

            return new SpaceCharacterFilter(
                target,
                new SpaceCharacterOptions(spaceChar, replacements),
                scope);
        }

        /// <summary>
        /// The flags are checked in priority order. Since DefSpace defaults to true, the underscore
        /// or custom character is used only when DefSpace is explicitly false. If DefUnderscore is
        /// also false, DefCustomChar supplies the character, with '-' as its default.
        /// </summary>
        private static char _ReadSpaceCharacter(XElement inner)
        {
            if (Zenterel7PresetXml.ReadBool(inner, "DefSpace", true))
            {
                return ' ';
            }

            if (Zenterel7PresetXml.ReadBool(inner, "DefUnderscore", false))
            {
                return '_';
            }

            return Zenterel7PresetXml.ReadChar(inner, "DefCustomChar", '-');
        }

        /// <summary>
        /// Skips tokens that are disabled or empty, plus any single-character token equal to the
        /// space character, because replacing a character with itself changes nothing. Tokens
        /// longer than one character are kept even if they contain the space character.
        /// </summary>
        private static void _AddReplacement(
            List<string> replacements,
            bool include,
            string token,
            char spaceChar)
        {
            if (!include || token.Length == 0)
            {
                return;
            }

            if (token.Length == 1 && token[0] == spaceChar)
            {
                return;
            }

            replacements.Add(token);
        }

        /// <summary>
        /// TrimFrom and TrimTo are signed positions, with defaults 2 and 4, that _ToPosition turns
        /// into side-aware positions.
        /// </summary>
        private static BaseFilter? _TrimBetween(XElement inner, List<string> warnings)
        {
            if (!_TryStringApply(inner, warnings, out var target, out var scope))
            {
                return null;
            }

            var from = _ToPosition(Zenterel7PresetXml.ReadInt(inner, "TrimFrom", 2));
            var to = _ToPosition(Zenterel7PresetXml.ReadInt(inner, "TrimTo", 4));
            return new TrimBetweenFilter(target, new TrimBetweenFilterOptions(from, to), scope);
        }

        /// <summary>
        /// Example: 5 gives Position(5, Left), -3 gives Position(3, Right), and 0 is treated as the
        /// first character from the left, Position(1, Left).
        /// </summary>
        private static Position _ToPosition(int signed)
        {
            if (signed == 0)
            {
                return new Position(1, Side.Left);
            }

            // Zero has already returned above, so this branch only sees negative values.
            if (signed <= 0)
            {
                return new Position(Math.Abs(signed), Side.Right);
            }

            return new Position(signed, Side.Left);
        }

        /// <summary>
        /// Default options come from a default-constructed CleanerFilter. RemoveIllegalChars isn't
        /// read from XML and keeps its default, and CharsToClean falls back to the default custom
        /// characters.
        /// </summary>
        private static BaseFilter? _Cleaner(XElement inner, List<string> warnings)
        {
            if (!_TryStringApply(inner, warnings, out var target, out var scope))
            {
                return null;
            }

            var defaults = new CleanerFilter().Options;
            // ReplaceWith is read only when IsReplaceWith is true. Otherwise the replacement is
            // the empty string, whatever ReplaceWith holds.
            var replaceWith = Zenterel7PresetXml.ReadBool(inner, "IsReplaceWith", false)
                ? Zenterel7PresetXml.ReadString(inner, "ReplaceWith", " ")
                : "";

            return new CleanerFilter(
                target,
                new CleanerOptions(
                    defaults.RemoveIllegalChars,
                    Zenterel7PresetXml.ReadString(inner, "CharsToClean", defaults.CustomCharsToRemove),
                    replaceWith),
                scope);
        }

        /// <summary>
        /// Entries come from the replace list file as parsed pairs. The match settings start from
        /// the ReplaceList fallback rather than the Replacer one.
        /// </summary>
        private static BaseFilter? _ReplaceList(
            XElement inner,
            IReadOnlyList<string> listSearchDirectories,
            List<string> warnings)
        {
            if (!_TryStringApply(inner, warnings, out var target, out var scope))
            {
                return null;
            }

            var entries = _ReadListOrWarn(
                Zenterel7PresetXml.ReadString(inner, "ReplaceListPath", ""),
                listSearchDirectories,
                warnings,
                "Replace List file not found; imported with empty entries.",
                text =>
                {
                    var list = new List<ReplaceListEntry>();
                    // Each parsed tuple becomes one entry in file order, with Item1 and Item2
                    // passed through positionally.
                    list.AddRange(Zenterel7PresetXml.ParseReplaceListPairs(text).Select(pair => new ReplaceListEntry(pair.Item1, pair.Item2)));
                    return list;
                });

            return new ReplaceListFilter(
                target,
                new ReplaceListOptions(
                    entries,
                    _ReadMatch(inner, ReplacerMatchOptions.ForReplaceList)),
                scope);
        }

        /// <summary>
        /// Only the replacement text goes through RewriteFormatString. The search string is used
        /// exactly as stored.
        /// </summary>
        private static BaseFilter? _Replacer(XElement inner, List<string> warnings)
        {
            if (!_TryStringApply(inner, warnings, out var target, out var scope))
            {
                return null;
            }

            var replaceWith = Zenterel7PresetXml.RewriteFormatString(
                Zenterel7PresetXml.ReadString(inner, "ReplaceString", ""),
                warnings);
            return new ReplacerFilter(
                target,
                new ReplacerOptions(
                    Zenterel7PresetXml.ReadString(inner, "SearchString", ""),
                    replaceWith,
                    _ReadMatch(inner, ReplacerMatchOptions.ForReplacer)),
                scope);
        }

        /// <summary>
        /// IsRegEx has a fixed false default rather than one taken from the fallback, so its
        /// absence means Literal. FirstOnly is stored inverted relative to ReplaceAll: its default
        /// is !fallback.ReplaceAll, so a missing flag keeps fallback.ReplaceAll. Example: with
        /// fallback ReplaceAll true, FirstOnly="true" gives ReplaceAll false.
        /// </summary>
        private static ReplacerMatchOptions _ReadMatch(XElement inner, ReplacerMatchOptions fallback) =>
            new(
                Zenterel7PresetXml.ReadBool(inner, "IsRegEx", false) ? ReplacerMode.Regex : ReplacerMode.Literal,
                Zenterel7PresetXml.ReadBool(inner, "MatchCase", fallback.CaseSensitive),
                !Zenterel7PresetXml.ReadBool(inner, "FirstOnly", !fallback.ReplaceAll),
                Zenterel7PresetXml.ReadBool(inner, "WholeWords", fallback.WholeWord));

        /// <summary>
        /// The FPString descriptor plus the prefix and suffix become a CounterFilter when
        /// _TryMapCounterOptions accepts them. Otherwise they are rebuilt as Formatter text.
        /// </summary>
        private static BaseFilter? _Counter(XElement inner, List<string> warnings)
        {
            if (!_TryStringApply(inner, warnings, out var target, out var scope))
            {
                return null;
            }

            var fpString = Zenterel7PresetXml.ReadString(inner, "FPString", "counter");
            var prefix = Zenterel7PresetXml.ReadString(inner, "Prefix", "");
            var suffix = Zenterel7PresetXml.ReadString(inner, "Suffix", "");

            if (!_TryMapCounterOptions(fpString, prefix, suffix, out var counter))
            {
                // Example: prefix "A", FPString "counter:1,1,0,0,0" and suffix "B" give
                // "A<counter:1,1,0,0,0>B" before RewriteFormatString is applied.
                var formatterText = Zenterel7PresetXml.RewriteFormatString(prefix + "<" + fpString + ">" + suffix, warnings);
                warnings.Add("Counter prefix/suffix converted to Formatter.");
                return new FormatterFilter(
                    target,
                    new FormatterOptions(formatterText),
                    scope);
            }

            return new CounterFilter(target, counter, scope);
        }

        /// <summary>
        /// Accepts three layouts: no prefix and no suffix replaces the name; an empty prefix with a
        /// suffix ending in the file-name token prepends the counter; an empty suffix with a prefix
        /// starting with the token appends it. The leftover text becomes the separator. Any other
        /// combination, or an unparsable descriptor, returns false with options left at the
        /// defaults.
        /// </summary>
        private static bool _TryMapCounterOptions(
            string fpString,
            string prefix,
            string suffix,
            out CounterOptions options)
        {
            var defaults = new CounterFilter().Options;
            options = defaults;

            if (!_TryParseCounterFp(fpString, defaults, out var start, out var step, out var zeros, out var length, out var resetPerFolder))
            {
                return false;
            }

            if (prefix.Length == 0 && suffix.Length == 0)
            {
                options = _CounterOptions(defaults, start, step, zeros, length, resetPerFolder, CounterPosition.Replace, "");
                return true;
            }

            if (prefix.Length == 0 && suffix.EndsWith(FileNameToken, StringComparison.Ordinal))
            {
                options = _CounterOptions(
                    defaults,
                    start,
                    step,
                    zeros,
                    length,
                    resetPerFolder,
                    CounterPosition.Prepend,
                    suffix.Substring(0, suffix.Length - FileNameToken.Length));
                return true;
            }

            if (suffix.Length == 0 && prefix.StartsWith(FileNameToken, StringComparison.Ordinal))
            {
                options = _CounterOptions(
                    defaults,
                    start,
                    step,
                    zeros,
                    length,
                    resetPerFolder,
                    CounterPosition.Append,
                    prefix.Substring(FileNameToken.Length));
                return true;
            }

            return false;
        }

        /// <summary>
        /// The with-expression copies the defaults and overwrites only these seven members. Any
        /// other member of the defaults carries over unchanged.
        /// </summary>
        private static CounterOptions _CounterOptions(
            CounterOptions defaults,
            int start,
            int step,
            CounterLeadingZerosMode zeros,
            int length,
            bool resetPerFolder,
            CounterPosition position,
            string separator) =>
            defaults with
            {
                Start = start,
                Step = step,
                LeadingZerosMode = zeros,
                CustomLength = length,
                ResetPerFolder = resetPerFolder,
                Position = position,
                Separator = separator,
            };

        /// <summary>
        /// Expected form is "counter:start,step,zerosMode,length,resetFlag", for example
        /// "counter:10,5,2,3,1", which gives start 10, step 5, Custom zeros, length 3 and reset per
        /// folder. The out values are seeded from the defaults first, so the plain "counter" and
        /// empty cases return the defaults.
        /// </summary>
        private static bool _TryParseCounterFp(
            string fpString,
            CounterOptions defaults,
            out int start,
            out int step,
            out CounterLeadingZerosMode zeros,
            out int length,
            out bool resetPerFolder)
        {
            start = defaults.Start;
            step = defaults.Step;
            zeros = defaults.LeadingZerosMode;
            length = defaults.CustomLength;
            resetPerFolder = defaults.ResetPerFolder;

            // Trimming and the case-insensitive checks mean " COUNTER " is accepted as the plain
            // default counter.
            var text = fpString.Trim();
            if (text.Length == 0 || text.Equals("counter", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (!text.StartsWith("counter:", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // There must be exactly five comma-separated fields, so "counter:1,2" or a trailing
            // extra comma returns false.
            var parts = text.Substring("counter:".Length).Split(',');
            if (parts.Length != 5)
            {
                return false;
            }

            // NumberStyles.Integer allows surrounding whitespace and a leading sign, so " -1" is a
            // valid start. The zeros index must be 0 to 2 and the folder flag 0 or 1. A failed
            // TryParse can overwrite an out value, but callers ignore the outs when false is
            // returned.
            if (!int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out start) ||
                !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out step) ||
                !int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out var zerosIndex) ||
                zerosIndex is < 0 or > 2 ||
                !int.TryParse(parts[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out length) ||
                !int.TryParse(parts[4], NumberStyles.Integer, CultureInfo.InvariantCulture, out var folderFlag) ||
                folderFlag is not (0 or 1))
            {
                return false;
            }

            // Index 2 is the only value left after the range check, so the discard arm means
            // Custom.
            zeros = zerosIndex switch
            {
                0 => CounterLeadingZerosMode.None,
                1 => CounterLeadingZerosMode.Automatic,
                _ => CounterLeadingZerosMode.Custom,
            };
            resetPerFolder = folderFlag == 1;
            return true;
        }

        private static BaseFilter? _Formatter(XElement inner, List<string> warnings)
        {
            if (!_TryStringApply(inner, warnings, out var target, out var scope))
            {
                return null;
            }

            var text = Zenterel7PresetXml.RewriteFormatString(
                Zenterel7PresetXml.ReadString(inner, "FormatString", ""),
                warnings);
            return new FormatterFilter(target, new FormatterOptions(text), scope);
        }

        private static BaseFilter? _Inserter(XElement inner, List<string> warnings)
        {
            if (!_TryStringApply(inner, warnings, out var target, out var scope))
            {
                return null;
            }

            var insertStr = Zenterel7PresetXml.RewriteFormatString(
                Zenterel7PresetXml.ReadString(inner, "InsertStr", ""),
                warnings);
            // FromBeginning picks the origin the Pos value counts from. Pos defaults to 1 and
            // Overwrite to false.
            var fromBeginning = Zenterel7PresetXml.ReadBool(inner, "FromBeginning", true);
            return new InserterFilter(
                target,
                new InserterOptions(
                    insertStr,
                    Zenterel7PresetXml.ReadInt(inner, "Pos", 1),
                    fromBeginning ? InserterOrigin.Beginning : InserterOrigin.End,
                    Zenterel7PresetXml.ReadBool(inner, "Overwrite", false)),
                scope);
        }

        /// <summary>
        /// The list file path is carried inside FPString rather than in a field of its own. The
        /// prefix and suffix wrapped around list entries both go through RewriteFormatString.
        /// </summary>
        private static BaseFilter? _NameList(
            XElement inner,
            IReadOnlyList<string> listSearchDirectories,
            List<string> warnings)
        {
            if (!_TryStringApply(inner, warnings, out var target, out var scope))
            {
                return null;
            }

            var entries = _ReadListOrWarn(
                _NameListPathFromFpString(Zenterel7PresetXml.ReadString(inner, "FPString", "")),
                listSearchDirectories,
                warnings,
                "Name List file not found; imported with empty entries.",
                Zenterel7PresetXml.ParseNameListLines);

            var prefix = Zenterel7PresetXml.RewriteFormatString(Zenterel7PresetXml.ReadString(inner, "Prefix", ""), warnings);
            var suffix = Zenterel7PresetXml.RewriteFormatString(Zenterel7PresetXml.ReadString(inner, "Suffix", ""), warnings);
            return new NameListFilter(target, new NameListOptions(entries, prefix, suffix), scope);
        }

        /// <summary>
        /// Example: "name-list-entry:names.txt" gives "names.txt", the prefix being matched
        /// case-insensitively. A string without the prefix is returned as is and used directly as
        /// the path.
        /// </summary>
        private static string _NameListPathFromFpString(string fpString)
        {
            const string PathPrefix = "name-list-entry:";
            if (!fpString.StartsWith(PathPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return fpString;
            }

            return fpString.Substring(PathPrefix.Length);
        }

        private static BaseFilter? _TokenMover(XElement inner, List<string> warnings)
        {
            if (!_TryStringApply(inner, warnings, out var target, out var scope))
            {
                return null;
            }

            // TokenSep defaults to "-", and TokenNum and MovePlaces both default to 1.
            return new TokenMoverFilter(
                target,
                new TokenMoverOptions(
                    Zenterel7PresetXml.ReadString(inner, "TokenSep", "-"),
                    Zenterel7PresetXml.ReadInt(inner, "TokenNum", 1),
                    Zenterel7PresetXml.ReadInt(inner, "MovePlaces", 1)),
                scope);
        }

        /// <summary>
        /// Unlike most factories, this one parses no target or scope and never returns null. Fields
        /// the legacy setter has no settings for are passed as null. AutoIncTrack defaults to true.
        /// </summary>
        private static BaseFilter? _AudioTagSetter(XElement inner, List<string> warnings)
        {
            return new AudioTagSetterFilter(
                new AudioTagSetterOptions(
                    Artist: _AudioField(inner, "Artist", "ArtistState", warnings),
                    AlbumArtist: null,
                    Title: _AudioField(inner, "Title", "TitleState", warnings),
                    Album: _AudioField(inner, "Album", "AlbumState", warnings),
                    Genre: _AudioField(inner, "Genre", "GenreState", warnings),
                    Comment: _AudioField(inner, "Comment", "CommentState", warnings),
                    Publisher: null,
                    Copyright: null,
                    Composer: null,
                    Conductor: null,
                    Language: null,
                    Year: _AudioField(inner, "Year", "YearState", warnings),
                    Bpm: null,
                    TrackNumber: _AudioField(inner, "TrackNum", "TrackNumState", warnings),
                    DiscNumber: null,
                    TrackText: null,
                    DiscText: null,
                    AutoIncrementTrackNumber: Zenterel7PresetXml.ReadBool(inner, "AutoIncTrack", true)));
        }

        /// <summary>
        /// A state of "Disabled", which is also the default, yields null. "EnabledIfEmpty" sets the
        /// field with emptyOnly true, and any other state value sets it unconditionally. The value
        /// is rewritten only for enabled fields, so disabled fields add no rewrite warnings.
        /// </summary>
        private static AudioTagStringFieldOptions? _AudioField(
            XElement inner,
            string valueName,
            string stateName,
            List<string> warnings)
        {
            var state = Zenterel7PresetXml.ReadString(inner, stateName, "Disabled");
            if (state.Equals("Disabled", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var value = Zenterel7PresetXml.RewriteFormatString(Zenterel7PresetXml.ReadString(inner, valueName, ""), warnings);
            var emptyOnly = state.Equals("EnabledIfEmpty", StringComparison.OrdinalIgnoreCase);
            return new AudioTagStringFieldOptions(value, emptyOnly);
        }

        /// <summary>
        /// No target or scope is parsed here. FrameID defaults to "TIT2", the value text is
        /// rewritten as a format string, and the last two options are passed as null.
        /// </summary>
        private static BaseFilter? _Id3v2Setter(XElement inner, List<string> warnings)
        {
            var value = Zenterel7PresetXml.RewriteFormatString(
                Zenterel7PresetXml.ReadString(inner, "FormatString", ""),
                warnings);
            return new Id3v2FieldSetterFilter(
                new Id3v2FieldSetterOptions(
                    Zenterel7PresetXml.ReadString(inner, "FrameID", "TIT2"),
                    value,
                    Zenterel7PresetXml.ReadBool(inner, "EmptyOnly", false),
                    null,
                    null));
        }

        private static BaseFilter _AttributesSetter(XElement inner)
        {
            // Reads from an "Attrs" child when one exists and otherwise from the element itself,
            // so both layouts import.
            var attrs = Zenterel7PresetXml.Child(inner, "Attrs") ?? inner;
            return new AttributesSetterFilter(
                new AttributesSetterOptions(
                    _TriState(attrs, "ReadOnly"),
                    _TriState(attrs, "Hidden"),
                    _TriState(attrs, "Archive"),
                    _TriState(attrs, "System")));
        }

        /// <summary>
        /// "On" maps to Set and "Off" to Clear, case-insensitively. Any other text, including the
        /// "Ignore" default, maps to Keep.
        /// </summary>
        private static AttributeTriState _TriState(XElement attrs, string name)
        {
            var v = Zenterel7PresetXml.ReadString(attrs, name, "Ignore");
            if (v.Equals("On", StringComparison.OrdinalIgnoreCase))
            {
                return AttributeTriState.Set;
            }

            if (v.Equals("Off", StringComparison.OrdinalIgnoreCase))
            {
                return AttributeTriState.Clear;
            }

            return AttributeTriState.Keep;
        }

        /// <summary>
        /// Only the date is applied, since SetDate is true and SetTime is false. The time string is
        /// midnight, "00:00:00", and is carried along but not enabled.
        /// </summary>
        private static BaseFilter? _DateSetter(XElement inner)
        {
            var field = _TimestampField(inner);
            // A missing or unreadable Date falls back to DateTime.Today when the preset is mapped,
            // so the imported filter holds that day as a fixed value.
            var date = Zenterel7PresetXml.ReadDateTime(inner, "Date")?.Date ?? DateTime.Today;
            return new DateTimeSetterFilter(
                new DateTimeSetterOptions(
                    field,
                    SetDate: true,
                    Date: DateOnly.FromDateTime(date).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    SetTime: false,
                    Time: TimeOnly.MinValue.ToString("HH':'mm':'ss", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// The mirror of _DateSetter: only the time is enabled. When Time is absent, the current
        /// clock time at mapping is stored. The date string is today's date but with SetDate false.
        /// </summary>
        private static BaseFilter? _TimeSetter(XElement inner)
        {
            var field = _TimestampField(inner);
            var time = Zenterel7PresetXml.ReadDateTime(inner, "Time") ?? DateTime.Now;
            return new DateTimeSetterFilter(
                new DateTimeSetterOptions(
                    field,
                    SetDate: false,
                    Date: DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    SetTime: true,
                    Time: TimeOnly.FromDateTime(time).ToString("HH':'mm':'ss", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// "CreationDate" maps to Creation and "LastAccessDate" to Access, both case-insensitively.
        /// Anything else, including the "LastWriteDate" default, maps to Modified.
        /// </summary>
        private static TimestampField _TimestampField(XElement inner)
        {
            var typeStr = Zenterel7PresetXml.ReadString(inner, "DateType", "LastWriteDate");
            if (typeStr.Equals("CreationDate", StringComparison.OrdinalIgnoreCase))
            {
                return TimestampField.Creation;
            }

            if (typeStr.Equals("LastAccessDate", StringComparison.OrdinalIgnoreCase))
            {
                return TimestampField.Access;
            }

            return TimestampField.Modified;
        }

        /// <summary>
        /// There is no target or scope for this filter. A Millisecond unit can't be expressed, so
        /// the filter is skipped with a warning. Value defaults to 1.
        /// </summary>
        private static BaseFilter? _TimeShifter(XElement inner, List<string> warnings)
        {
            var unitsStr = Zenterel7PresetXml.ReadString(inner, "Units", "Day");
            if (unitsStr.Equals("Millisecond", StringComparison.OrdinalIgnoreCase))
            {
                warnings.Add("skipped Time Shifter (Millisecond is not supported).");
                return null;
            }

            // Matching uses upper-cased text, so letter case doesn't matter. An unrecognized unit,
            // such as "Week", falls through to Day.
            var units = unitsStr.ToUpperInvariant() switch
            {
                "SECOND" => TimeShiftUnit.Second,
                "MINUTE" => TimeShiftUnit.Minute,
                "HOUR" => TimeShiftUnit.Hour,
                "MONTH" => TimeShiftUnit.Month,
                "YEAR" => TimeShiftUnit.Year,
                _ => TimeShiftUnit.Day,
            };

            return new TimeShifterFilter(
                new TimeShifterOptions(
                    _TimestampField(inner),
                    Zenterel7PresetXml.ReadInt(inner, "Value", 1),
                    units));
        }

        private static BaseFilter? _FixLeadingZeros(XElement inner, List<string> warnings)
        {
            if (!_TryStringApply(inner, warnings, out var target, out var scope))
            {
                return null;
            }

            // Default options come from a default-constructed FixLeadingZerosFilter. Only Width
            // and MaxCount are replaced, and TargetLen falls back to the default width.
            var defaults = new FixLeadingZerosFilter().Options;
            var firstOnly = Zenterel7PresetXml.ReadBool(inner, "FirstOnly", true);
            return new FixLeadingZerosFilter(
                target,
                defaults with
                {
                    Width = Zenterel7PresetXml.ReadInt(inner, "TargetLen", defaults.Width),
                    MaxCount = firstOnly ? 1 : 0,
                },
                scope);
        }

        private static BaseFilter? _PathMover(XElement inner, List<string> warnings)
        {
            // The legacy ParentFolder maps to SubFolder and is rewritten as a format string.
            // RootFolder is used as stored. Both fall back to the PathMoverFilter defaults.
            var defaults = new PathMoverFilter().Options;
            var subFolder = Zenterel7PresetXml.RewriteFormatString(
                Zenterel7PresetXml.ReadString(inner, "ParentFolder", defaults.SubFolder),
                warnings);
            return new PathMoverFilter(
                new PathMoverOptions(
                    Zenterel7PresetXml.ReadString(inner, "RootFolder", defaults.RootFolder),
                    subFolder));
        }

        private static BaseFilter? _StripParentheses(XElement inner, List<string> warnings)
        {
            if (!_TryStringApply(inner, warnings, out var target, out var scope))
            {
                return null;
            }

            // Type 1 means square and 2 means curly brackets. Any other number, including the 0
            // default, means round.
            var type = Zenterel7PresetXml.ReadInt(inner, "Type", 0) switch
            {
                1 => ParenthesisType.Square,
                2 => ParenthesisType.Curly,
                _ => ParenthesisType.Round,
            };

            return new StripParenthesesFilter(
                target,
                new StripParenthesesOptions(type, IgnoreQuotedParenthesis: true),
                scope);
        }
    }
}
